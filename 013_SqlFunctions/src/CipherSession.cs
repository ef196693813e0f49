/*
 * Wraps a CipherSuite built from an id or supplied directly, forwards data to it, and keeps a
 * version number and a sequence counter beside it. InitializeCipher or ReplaceCipher must run
 * before Update, Seal, Absorb or Digest.
 */
namespace SqlFunctions
{
    internal sealed class CipherSession
    {
        public CipherSuite ActiveCipher;

        private bool reset = false;

        private long counter = 0L;

        private int version;

        private bool secureMode = true;

        public void SetSecureMode(bool enabled)
        {
            // The flag is passed by value when a cipher is built, so set it first; later changes
            // reach only later builds.
            secureMode = enabled;
        }

        public void InitializeCipher(int suiteId)
        {
            ActiveCipher = CipherSuite.L(suiteId, secureMode);
        }

        public void ReplaceCipher(CipherSuite suite)
        {
            ActiveCipher = suite.g(secureMode);
        }

        public int GetVersion()
        {
            return version;
        }

        public void SetVersion(int value)
        {
            version = value;
        }

        public void ResetCounter()
        {
            // Nothing clears this flag, so IsReset stays true after the first reset.
            reset = true;
            this.counter = 0L;
        }

        public bool IsReset()
        {
            return reset;
        }

        public long NextSequence()
        {
            // Post-increment: after a reset the first call returns 0, the next 1.
            return this.counter++;
        }

        public void Update(byte[] data)
        {
            ActiveCipher.h(data);
        }

        public void Seal(byte[] input, byte[] output)
        {
            ActiveCipher.J(input, output);
        }

        public void Absorb(byte[] data)
        {
            ActiveCipher.f(data);
        }

        public byte[] Digest()
        {
            return ActiveCipher.g();
        }

        public CipherSession()
        {
        }
    }
}
