/*
 * Adds Get/Set method pairs over SymmetricAlgorithm's KeySize, BlockSize, FeedbackSize, IV and Key
 * properties, and overrides Mode. Both array setters store clones of their inputs.
 */
using System.Security.Cryptography;

namespace RedshiftProvider
{
    /// <summary>
    /// Base class for the AES cipher.
    /// </summary>
    internal abstract class SymmetricCipherBase : SymmetricAlgorithm
    {
        public virtual int GetKeySize()
        {
            int c = KeySize;
            return c;
        }

        public virtual void SetKeySize(int b)
        {
            KeySize = b;
        }

        public virtual int GetBlockSize()
        {
            int b = BlockSize;
            return b;
        }

        public virtual void SetBlockSize(int b)
        {
            BlockSize = b;
        }

        public virtual int GetFeedbackSize()
        {
            int b = FeedbackSize;
            return b;
        }

        public virtual void SetFeedbackSize(int b)
        {
            FeedbackSize = b;
        }

        public virtual byte[] GetIV()
        {
            byte[] b = IV;
            return b;
        }

        /// <summary>
        /// The clone means later changes to b do not reach the cipher. A null b throws on Clone
        /// before the IV setter runs.
        /// </summary>
        public virtual void SetIV(byte[] b)
        {
            IV = (byte[])b.Clone();
        }

        public virtual byte[] GetKey()
        {
            byte[] b = Key;
            return b;
        }

        public virtual void SetKey(byte[] b)
        {
            Key = (byte[])b.Clone();
        }

        public override CipherMode Mode
        {
            get
            {
                CipherMode a = base.Mode;
                return a;
            }
            set
            {
                // CBC through CTS (1 to 5) are written to ModeValue directly, without the base
                // setter. Any other value goes to base.Mode first, which validates it, so CTS is
                // accepted here.
                if (value != CipherMode.CTS && (value < CipherMode.CBC || value > CipherMode.CFB))
                {
                    base.Mode = value;
                }

                ModeValue = value;
            }
        }

        protected SymmetricCipherBase()
        {
        }
    }
}
