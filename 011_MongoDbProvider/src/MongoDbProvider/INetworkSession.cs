/*
 * Configures and drives a network session. Setters cover host, port, user, password, database,
 * schema, path, timeout, security, mode and format. Alongside these it offers Connect, IsOpen,
 * byte writes, Flush, Commit, Reset, Clear and Disconnect, plus retry count, text and root
 * exception access.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;
using EvdeFen.Sql;

internal interface INetworkSession
{
    string GetOption(string str);

    void SetFlag(bool value);

    void SetLimit(int value);

    void Configure(int version, string key2, string data, string miscString);

    void SetHost(string value);

    void SetLogger(EvdeFen.Sql.ILogger logger);

    void SetUser(string value);

    void SetPassword(string value);

    /// <summary>
    /// The two Apply overloads attach either a block validator or a chunk reader.
    /// </summary>
    void Apply(IBlockValidator handler);

    void Apply(IChunkReader sender);

    void SetData(byte[] data);

    void SetPath(string value);

    void SetDatabase(string value);

    void SetPort(int value);

    void SetSchema(string value);

    void SetName(string value);

    void SetTimeout(int value);

    bool IsOpen();

    void SetSecure(bool value);

    void Connect();

    int GetCount();

    void Reset();

    void Disconnect();

    void SetMode(string value);

    void SetFormat(int value);

    void Flush();

    void Clear();

    int GetRetryCount();

    void Commit();

    string GetText();

    ResolverException GetRoot();

    void WriteBytes(byte[] buf, int len1, int res);
}
