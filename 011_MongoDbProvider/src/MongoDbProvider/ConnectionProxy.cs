using System;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Drawing.Design;
using System.Runtime.Versioning;
using System.Windows.Forms;
using System.Security;
using System.Net.Configuration;
#if WINDOWS_PHONE
#endif
#if !WINDOWS_PHONE
using System.Runtime.ConstrainedExecution;
using System.Transactions;
#endif
namespace MongoDbProvider {
internal class ConnectionProxy : ILogWriter, IDisposable
{
public ConnectionProxy() : this((IMessageWriter)null)
{
}

public ConnectionProxy(IMessageWriter writer) : this(writer, null)
{
}

NativeConnection connection = null;
IMessageWriter messageWriter = null;

public ConnectionProxy(IMessageWriter writer, object owner)
{
messageWriter = writer;
try
{
connection = new NativeConnection(this, (owner == null ? (object)this : owner));
connection.BU(true);
connection.BH(true);
connection.Bm(true);
connection.BY("");
}

catch (CryptoException)
{
}
}
public void Dispose()
{
{
if ((connection != null))
{
connection.Dispose();
connection = null;
}
}
}
public void SetPrimaryFlag(bool value)
{
try
{
connection.BU(value);
}

catch (CryptoException ex)
{
throw new SftpException(ex);
}
}
public int GetRestrictionCount()
{
int count = connection.Dm().Count;
return count;
}
public string GetRestrictionName(int index)
{
string result = ((NativeRestriction)connection.Dm()[index]).Y();
return result;
}
public string GetRestrictionValue(int index)
{
string result = ((NativeRestriction)connection.Dm()[index]).T();
return result;
}
public void SetSecondaryFlag(bool value)
{
try
{
connection.Bm(value);
}

catch (CryptoException ex)
{
throw new SftpException(ex);
}
}
public int GetCollectionCount()
{
int count = connection.J().Count;
return count;
}
public string GetCollectionName(int index)
{
string result = ((NativeCollection)connection.J()[index]).H();
return result;
}
public string GetCollectionIdentifier(int index)
{
string result = ((NativeCollection)connection.J()[index]).v();
return result;
}
public string GetCollectionDescription(int index)
{
string result = ((NativeCollection)connection.J()[index]).x();
return result;
}
public string GetCollectionSpec(int index)
{
string result = ((NativeCollection)connection.J()[index]).T();
return result;
}
public int GetFieldCount()
{
int count = connection.Z().Count;
return count;
}
public string GetFieldName(int index)
{
string result = ((NativeField)connection.Z()[index]).F();
return result;
}
public string GetFieldType(int index)
{
string result = ((NativeField)connection.Z()[index]).w();
return result;
}
public string GetFieldDefault(int index)
{
string result = ((NativeField)connection.Z()[index]).R();
return result;
}
public string GetFieldSchema(int index)
{
string result = ((NativeField)connection.Z()[index]).a();
return result;
}
public string GetDataSource()
{
string result = connection.DG();
return result;
}
public string GetServerName()
{
string result = connection.DW();
return result;
}
public string GetUserName()
{
string result = connection.DC();
return result;
}
public string GetPassword()
{
string result = connection.Do();
return result;
}
public void SetConnectionString(string value)
{
try
{
connection.BY(value);
}

catch (CryptoException ex)
{
throw new SftpException(ex);
}
}
public string GetDatabaseName()
{
string result = connection.DL();
return result;
}
public string GetServerVersion()
{
string result = connection.Du();
return result;
}
public string GetClientVersion()
{
string result = connection.DH();
return result;
}
public void WriteChars(char[] buffer, int offset, int count)
{
try
{
connection.S(buffer, offset, count);
}

catch (CryptoException ex)
{
throw new SftpException(ex);
}
}
public string ExecuteCommand(string command)
{
try
{
return connection.g(command);
}

catch (CryptoException ex)
{
throw new SftpException(ex);
}
}
public string Interpret(string text)
{
try
{
return ((DisposableBase)connection).L(text);
}

catch (CryptoException ex)
{
throw new SftpException(ex);
}
}
public bool IsValidName(string name)
{
try
{
return connection.L(name);
}

catch (CryptoException ex)
{
throw new SftpException(ex);
}
}
public void SelectDatabase(string name)
{
try
{
connection.k(name);
}

catch (CryptoException ex)
{
throw new SftpException(ex);
}
}
public void Connect()
{
try
{
connection.a();
}

catch (CryptoException ex)
{
throw new SftpException(ex);
}
}

public virtual void OnMessage(string message)
{
if ((messageWriter != null))
{
messageWriter.yb(message);
}
}
public virtual void OnWarning(string message)
{
if ((messageWriter != null))
{
messageWriter.yy(message);
}
}
public virtual void OnNotice(string source, string name, string value, bool flag)
{
if ((messageWriter != null))
{
messageWriter.X(source, name, value, flag);
}
}
public virtual void OnStart(string message)
{
if ((messageWriter != null))
{
messageWriter.yW(message);
}
}
public virtual void OnProgress(int progress, string message)
{
if ((messageWriter != null))
{
messageWriter.z(progress, message);
}
}
public virtual void OnBatchStart(string message, string[] items)
{
if ((messageWriter != null))
{
messageWriter.yb(message, items);
}
}
public virtual void OnFinish(string message)
{
if ((messageWriter != null))
{
messageWriter.yh(message);
}
}
public virtual void OnRowsChanged(string message)
{
if ((messageWriter != null))
{
messageWriter.yX(message);
}
}
public virtual void OnCancel(string message)
{
if ((messageWriter != null))
{
messageWriter.ys(message);
}
}
public virtual void OnEntry(string name, string value)
{
if ((messageWriter != null))
{
messageWriter.yy(name, value);
}
}
public virtual void OnDetail(string source, string name, string value, bool flag)
{
if ((messageWriter != null))
{
messageWriter.s(source, name, value, flag);
}
}
public virtual void OnComplete(string name, string value)
{
if ((messageWriter != null))
{
messageWriter.yW(name, value);
}
}
};

}
