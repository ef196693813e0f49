/*
 * Wraps a RemotingSession for one host and port behind descriptive method names: the constructor
 * creates the session, and every other member passes its arguments straight to a single session
 * member, returning that member's result unchanged where there is one.
 */
namespace MongoDbProvider
{
	internal class RemotingConnection
	{
		private IRemotingSession session;

		private string host;

		private int port;

		public RemotingConnection(string host, int port)
		{
			// Every other member uses session, so it is built here; host and port are also kept in
			// fields.
			this.host = host;
			this.port = port;

			session = new RemotingSession(host, port);
		}

		public string Resolve(string value)
		{
			string result = session.Ky(value);

			return result;
		}

		public void SetEnabled(bool enabled)
		{
			session.KW(enabled);
		}

		public void SetLimit(int limit)
		{
			session.Kh(limit);
		}

		public void Notify(int code, string first, string second, string third)
		{
			session.yG(code, first, second, third);
		}

		public void Emit(string value)
		{
			session.KX(value);
		}

		public void SetLogger(EvdeFen.Sql.ILogger logger)
		{
			session.Ks(logger);
		}

		public void SetName(string name)
		{
			session.KC(name);
		}

		public void Execute(IChunkReader reader)
		{
			session.Ko(reader);
		}

		public void WriteBytes(byte[] data)
		{
			session.Kd(data);
		}

		public void SetUser(string user)
		{
			session.KA(user);
		}

		public void SetDatabase(string database)
		{
			session.Kl(database);
		}

		public void SetPriority(int priority)
		{
			session.KQ(priority);
		}

		public void SetCharset(string charset)
		{
			session.Kj(charset);
		}

		public void SetPassword(string password)
		{
			session.KG(password);
		}

		public void SetTimeout(int timeout)
		{
			session.KV(timeout);
		}

		public bool IsOpen()
		{
			bool open = session.Kb();

			return open;
		}

		public void SetKeepAlive(bool keepAlive)
		{
			session.KI(keepAlive);
		}

		public void Close()
		{
			// Calls Ky with no argument, a different overload from the one Resolve uses.
			session.Ky();
		}
	}
}
