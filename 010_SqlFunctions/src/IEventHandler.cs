/*
 * Connection lifecycle calls: open with or without an int mode, close, reconnect, and set
 * database, user, password and host.
 */
namespace SqlFunctions
{
	internal interface IEventHandler
	{
		void OpenConnection(string connectionString);
		void CloseConnection();
		void SetDatabase(string database);
		void OpenConnection(int mode, string connectionString);
		void SetUser(string user);
		void SetPassword(string password);
		void Reconnect();
		void SetHost(string host);
	}
}
