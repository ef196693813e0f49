/*
 * Holds a mutable one-byte state code that the GSSAPI and PLAIN mechanisms read and update as
 * their exchange advances.
 */
namespace MongoDbProvider
{
    internal class AuthState {
		private byte state;
		public AuthState(byte b)
		{
			state = b;
		}

		public byte GetValue()
		{
			return state;
		}

		public void SetValue(byte b)
		{
			state = b;
		}

		public static AuthState Create(byte value)
		{
			return new AuthState(value);
		}
	}
}
