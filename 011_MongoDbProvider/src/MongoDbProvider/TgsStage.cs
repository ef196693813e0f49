/*
 * Holds the mutable one-byte sub-stage that GssapiMechanism moves from 1 to 2 to 3 alongside
 * AuthState; completion requires 3.
 */
namespace MongoDbProvider
{
	internal sealed class TgsStage {
        private byte state;

        public TgsStage(byte state) {
            this.state = state;
        }

        public byte GetValue() {
            return this.state;
        }

        public void SetValue(byte state) {
			this.state = state;
		}

        public static TgsStage Create(byte value)
        {
            TgsStage gssOidState = new TgsStage(value);
            return gssOidState;
        }
	}
}
