/*
 * Adds no behavior: its constructor passes listener, owner and zero to CryptoProcessor.
 */
namespace SqlFunctions
{
    sealed internal class DefaultTeaSettings : CryptoProcessor
    {
        public DefaultTeaSettings(object listener, object owner) : base(listener, owner, 0)
        {
        }
    }
}
