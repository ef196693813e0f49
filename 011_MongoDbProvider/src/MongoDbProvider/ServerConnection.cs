/*
 * Owns one network connection to a MongoDB server and the per-connection state around it. Open
 * configures the transport from the settings, connects, starts the response assembler and runs a
 * server-info command that stores the server version; Send and Authenticate need Open first.
 * NextRequestId numbers outgoing messages, Authenticate remembers in list which databases
 * succeeded, and the Log helpers tag each message with the connection id.
 */
#pragma warning disable

#region IMPORTED NAMESPACES

using System;
using EvdeFen.Sql;

#endregion

namespace MongoDbProvider
{
	internal sealed class ServerConnection : IUpdateWriter
	{
		/// <summary>
		/// Databases that authenticated on this connection, checked before any new attempt.
		/// </summary>
		ItemList<string> list;

		RemotingConnection connection;

		ILogger logger = null;
		private int requestID;

		private readonly ResponseAssembler assembler;
		private readonly MongoConnectionSettings settings;
		private bool isOpen;
		private readonly string connectionId;
		private IDataConnection dataConnection;

		public ServerConnection(IDataConnection iDataConnection, ILogger logger, MongoConnectionSettings settings, string connectionID)
		{
			this.settings = settings;
			this.list = new ItemList<string>();
			this.requestID = 0;
			this.assembler = new ResponseAssembler();
			this.isOpen = false;
			this.connectionId = connectionID;

			this.logger = logger;

			this.dataConnection = iDataConnection;
		}

		private void syncOpen()
		{
			// A new transport is created on every Open, replacing any earlier one.
			this.connection = new RemotingConnection(settings.Server, settings.Port);
			this.connection.Resolve("ReduceMemoryAllocation=true");
			this.connection.SetEnabled(false);
			this.connection.SetLimit(settings.Timeout);

			if (settings.UseSsl)
			{
				// A client certificate is passed only when one is configured; the server
				// certificate setting is passed whenever SSL is on.
				if (!StringUtil.IsEmpty(settings.SslClientCert))
				{
					this.connection.Notify(settings.SslClientCertType, settings.SslClientCert, settings.SslClientCertPassword, settings.SslClientCertSubject);
				}
				this.connection.Emit(settings.SslServerCert);
				this.connection.SetUser("AUTOMATIC");
			}
			else
			{
				this.connection.SetUser("NONE");
			}

			if (!StringUtil.IsEmpty(settings.FirewallServer))
			{
				this.connection.SetDatabase(settings.FirewallServer);
				this.connection.SetPriority(settings.FirewallPort);
				if (!StringUtil.IsEmpty(settings.FirewallUser))
				{
					this.connection.SetCharset(settings.FirewallUser);
					this.connection.SetPassword(settings.FirewallPassword);
				}
				string proxytype = settings.FirewallType;
				// The firewall type maps to SetTimeout values 0 to 3 for none, tunnel, socks4 and
				// socks5; any other name leaves it unset.
				if (NameEquality.Matches(proxytype, "none"))
				{
					this.connection.SetTimeout(0);
				}
				else if (NameEquality.Matches(proxytype, "tunnel"))
				{
					this.connection.SetTimeout(1);
				}
				else if (NameEquality.Matches(proxytype, "socks4"))
				{
					this.connection.SetTimeout(2);
				}
				else if (NameEquality.Matches(proxytype, "socks5"))
				{
					this.connection.SetTimeout(3);
				}
			}

			this.connection.SetName(connectionId);
			this.connection.SetLogger(logger);
		}

		public void Open()
		{
			syncOpen();

			// When the first check fails, keep-alive is turned on and the state is checked once
			// more before giving up.
			if (!connection.IsOpen())
			{
				connection.SetKeepAlive(true);
				if (!connection.IsOpen())
				{
					throw MessageResources.CreateException(string.Intern("open"), string.Intern("The connection fails."), new object[0]);
				}
			}

			connection.Execute(assembler);

			LoadServerInfo();

			// isOpen becomes true only after the server-info command completes, so a failure there
			// leaves it false.
			isOpen = true;
		}

		public void Close()
		{
			if (connection != null)
			{
				connection.Close();
			}
			// isOpen is cleared even when no transport was ever created.
			isOpen = false;
		}

		public bool IsOpen()
		{
			bool result = isOpen;
			return result;
		}

		public void Log(string msg, int level)
		{
			string header = "[Connection: " + connectionId + "]";
			if (logger != null)
			{
				logger.Log(level, header, msg);
			}
		}

		/// <returns> Returns the next available request id. </returns>
		public int NextRequestId()
		{
			int tmp;
			// Returns the value before incrementing and resets to 0 on reaching int.MaxValue:
			// after MaxValue - 1 is returned the next id is 0, so MaxValue itself is never
			// returned and the counter never overflows.
			tmp = requestID++;
			if (requestID == int.MaxValue)
			{
				requestID = 0;
			}
			return tmp;
		}

		/// <summary>
		/// Sends a message to the MongoDB instance.
		/// </summary>
		/// <param name="message">The message to send.</param>
		public void Send(byte[] message)
		{
			// Needs Open to have run, because the transport is created there.
			if (connection.IsOpen())
			{
				connection.WriteBytes(message);
			}
			else
			{
				throw MessageResources.CreateException(string.Intern("sendMessage"), string.Intern("The connection is not opened."), new object[0]);
			}
		}

		public ResponseAssembler GetStats()
		{
			ResponseAssembler result = assembler;
			return result;
		}

		private void LoadServerInfo()
		{
			string database = this.settings.AuthDatabase;
			String param = this.settings.Database;

			// The command runs against the auth database, else the configured database, else the
			// admin database.
			if (StringUtil.IsEmpty(database))
			{
				database = param;
			}

			if (StringUtil.IsEmpty(database))
			{
				database = MessageBuilder.AdminDatabase;
			}

			byte[] command = MessageBuilder.BuildInfoCommand();

			ReadRequest message = new ReadRequest(database, MessageBuilder.CommandCollection, settings.SlaveOk);
			message.MaxRows = -1;

			PathNode path = PathNode.ParseRecord("version, ok, code, errmsg", "version, ok, code, errmsg");

			message.HeaderBytes = command;

			ChunkedReader reader = new ChunkedReader(this, message, new SingleRootReaderFactory(settings, path));

			string version;

			reader.Advance();

			// Only the first reply row is read; field indexes follow the path order version, ok,
			// code, errmsg.
			version = (string)reader.GetFieldValue(0);

			if (version != null)
			{
				this.settings.ApiVersion = new ServerVersion(version);
				Log(MessageResources.Format("The MongoDB server version is {0}.", new object[] { version }), 2);
			}

			String okField = reader.GetFieldValue(1) + "";
			int ok;

			// A missing or unreadable ok counts as 1, so only an explicit 0 is logged as an error,
			// and even then nothing is thrown.
			if ((ok = StringUtil.ToInt(okField, 1)) == 0)
			{
				Log(MessageResources.Format("Error code: [{0}] - \"{1}\".", new object[] { reader.GetFieldValue(2), reader.GetFieldValue(3) }), 0);
			}

			reader.ReleaseAll();
		}

		private bool contains(String database)
		{
			bool result = false;

			for (int i = 0; i < list.Size(); i++)
			{
				if (StringUtil.AreEqual(list.Get(i), database))
				{
					result = true;
					break;
				}
			}

			return result;
		}

		public void Authenticate(string database)
		{
			if (StringUtil.IsEmpty(settings.User))
			{
				return;
			}
			// Success is recorded under the target database, so with an auth database set, the
			// second check below catches later calls for any database.
			if (contains(database))
			{
				return;
			}
			string targetDatabase;

			if (StringUtil.IsEmpty(settings.AuthDatabase))
			{
				targetDatabase = database;
			}
			else
			{
				targetDatabase = settings.AuthDatabase;

				if (contains(targetDatabase))
				{
					return;
				}
			}

			bool authenticated = false;

			TextBuffer messages = new TextBuffer();

			Authenticator authenticator;

			// A configured mechanism other than NONE is used as is; otherwise servers at major
			// version 3 or newer try SCRAM-SHA-1 and fall back to MONGODB-CR, and older ones use
			// MONGODB-CR only.
			if (!StringUtil.IsEmpty(settings.AuthMechanism)
			    && !StringUtil.AreEqual("NONE", settings.AuthMechanism))
			{
				authenticator = Authenticator.Create(this, settings.AuthMechanism);
			}
			else if (this.settings.ApiVersion.Major >= ServerVersion.Version3.Major)
			{
				// Reaching this branch relies on ApiVersion having been set by LoadServerInfo
				// during Open.
				authenticator = Authenticator.Create(this, "SCRAM-SHA-1");
				authenticated = authenticator.Authenticate(targetDatabase, messages);
				if (!authenticated)
				{
					authenticator = Authenticator.Create(this, "MONGODB-CR");
				}
			}
			else
			{
				authenticator = Authenticator.Create(this, "MONGODB-CR");
			}

			if (!authenticated)
			{
				authenticated = authenticator.Authenticate(targetDatabase, messages);
			}

			if (authenticated)
			{
				list.Add(targetDatabase);
			}
			else
			{
				string msg = messages.ToString();
				Log(msg, 0);

				// The messages buffer holds output from every attempt, including a failed
				// SCRAM-SHA-1 try before MONGODB-CR.
				throw MessageResources.CreateException("authDatabase", "Failed to authenticate database '{0}', {1}.", new object[] { database, messages.ToString() });
			}
		}

		public MongoConnectionSettings GetSettings()
		{
			MongoConnectionSettings result = settings;
			return result;
		}

		public IDataConnection GetDataConnection()
		{
			IDataConnection result = dataConnection;
			return result;
		}

		public void LogQueryRequest(int requestId, string database, string collection, bool slaveOk, int numberToSkip, int numberToReturn)
		{
			TextBuffer message = new TextBuffer();
			message.Append("Query Request: ")
				.Append("RequestID: " + requestId + ", ")
				.Append("DataBase: " + database + ", ")
				.Append("Collection: " + collection + ", ")
				.Append("SlaveOK: " + slaveOk + ", ")
				.Append("NumberToSkip: " + numberToSkip + ", ")
				.Append("numberToReturn: " + numberToReturn);
			// The request, more-request and response logs all use level 3 and pass through Log, so
			// they are dropped when no logger is set.
			Log(message.ToString(), 3);
		}

		public void LogQueryMoreRequest(int requestId, string database, string collection, long cursorId, int numberToReturn)
		{
			TextBuffer message = new TextBuffer();
			message.Append("Query Request More: ")
				.Append("RequestID: " + requestId + ", ")
				.Append("DataBase: " + database + ", ")
				.Append("Collection: " + collection + ", ")
				.Append("CursorID: " + cursorId + ", ")
				.Append("NumberToReturn: " + numberToReturn);
			Log(message.ToString(), 3);
		}

		public void LogQueryResponse(int requestId, int responseId, long cursorId, int numberReturned)
		{
			TextBuffer message = new TextBuffer();
			message.Append("Query Response: ")
				.Append("RequestId: " + requestId + ", ")
				.Append("ResponseID: " + responseId + ", ")
				.Append("CursorID: " + cursorId + ", ")
				.Append("NumberReturned: " + numberReturned);
			Log(message.ToString(), 3);
		}
	}
}
