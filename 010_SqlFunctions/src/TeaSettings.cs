/*
 * Extends CryptoProcessor with a TeaAlgorithm setting and key sizes that depend on the algorithm
 * id.
 */
namespace SqlFunctions
{
    internal sealed class TeaSettings : CryptoProcessor
    {
        public TeaSettings(object listener, object owner) : base(listener, owner, 0)
        {
        }

        /// <summary>
        /// Does nothing when the id is unchanged; otherwise it stores the id, calls qJ, then
        /// applies the key size for the new id.
        /// </summary>
        public void SetState(int algorithmId)
        {
            if (this.GetAlgorithmId() != algorithmId)
            {
                this.SetAlgorithmId(algorithmId);
                qJ();
                this.GetAuthTagBytes();
            }
        }

        public int GetIncludeAuthTag()
        {
            return this.GetAlgorithmId();
        }

        /// <summary>
        /// Handles only TeaAlgorithm: a read returns GetTeaVariant as text, an assignment goes to
        /// SetTeaVariant, and any other key goes to the base.
        /// </summary>
        protected internal override string GetProperty(IniSetting setting)
        {
            if (!setting.KeyMatches("TeaAlgorithm"))
            {
                return base.GetProperty(setting);
            }

            if (setting.HasNoAssignment())
            {
                return string.Concat(GetTeaVariant());
            }

            this.SetTeaVariant(setting.GetInt());
            return "";
        }

        /// <summary>
        /// Ids 1, 5, 6 and 8 set key sizes 448, 128, 2048 and 192; any other id leaves the current
        /// size unchanged.
        /// </summary>
        public void GetAuthTagBytes()
        {
            switch (GetIncludeAuthTag())
            {
            case 1:
                this.ApplyKeySize(448);
                break;
            case 5:
                this.ApplyKeySize(128);
                break;
            case 6:
                this.ApplyKeySize(2048);
                break;
            case 8:
                this.ApplyKeySize(192);
                break;
            }
        }
    }
}
