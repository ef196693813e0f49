/*
 * Exposes a ConnectionProxy held in the untyped reader field through getters and two operations,
 * each of which casts reader to ConnectionProxy and forwards a single call. Method names differ
 * from what they forward: GetText returns the server name, GetContent the user name, GetOuterXml
 * the client version and GetChildCount the restriction count. reader must hold a ConnectionProxy
 * before any member is called; a null reader raises NullReferenceException and another type raises
 * InvalidCastException.
 */
namespace MongoDbProvider
{
	internal class XmlDocumentWrapper
	{
		public static string PathSeparator = "/";
		/// <summary>
		/// Cast to ConnectionProxy on every call; must be set before use.
		/// </summary>
		protected internal object reader;
		private string[] tokens = null;
		private bool initialized = false;
		private string namespaceUri = "http://www.w3.org/XML/melmetro/namespace/";
		protected internal XmlDocumentWrapper()
		{
		}
		/// <summary>
		/// GetLevel returns the collection count; GetName, GetValue, GetPrefix and GetNamespaceAt
		/// return name, identifier, description and spec of the collection at the same index.
		/// </summary>
		public virtual int GetLevel()
		{
			int result = ((ConnectionProxy)this.reader).GetCollectionCount();
			return result;
		}
		public virtual string GetName(int index)
		{
			string text = ((ConnectionProxy)this.reader).GetCollectionName(index);
			return text;
		}
		public virtual string GetValue(int index)
		{
			string text = ((ConnectionProxy)this.reader).GetCollectionIdentifier(index);
			return text;
		}
		public virtual string GetPrefix(int index)
		{
			string text = ((ConnectionProxy)this.reader).GetCollectionDescription(index);
			return text;
		}
		public virtual string GetNamespaceAt(int index)
		{
			string text = ((ConnectionProxy)this.reader).GetCollectionSpec(index);
			return text;
		}
		/// <summary>
		/// GetSize returns the field count; the next four getters return name, type, default and
		/// schema of the field at the index.
		/// </summary>
		public virtual int GetSize()
		{
			int result = ((ConnectionProxy)this.reader).GetFieldCount();
			return result;
		}
		public virtual string GetLocalName(int index)
		{
			string text = ((ConnectionProxy)this.reader).GetFieldName(index);
			return text;
		}
		public virtual string GetNamespaceUri(int index)
		{
			string text = ((ConnectionProxy)this.reader).GetFieldType(index);
			return text;
		}
		public virtual string GetFlags(int index)
		{
			string text = ((ConnectionProxy)this.reader).GetFieldDefault(index);
			return text;
		}
		public virtual string GetNodeType(int index)
		{
			string text = ((ConnectionProxy)this.reader).GetFieldSchema(index);
			return text;
		}
		/// <summary>
		/// GetBaseUri gives the data source and GetText the server name.
		/// </summary>
		public virtual string GetBaseUri()
		{
			string text = ((ConnectionProxy)this.reader).GetDataSource();
			return text;
		}
		public virtual string GetText()
		{
			string text = ((ConnectionProxy)this.reader).GetServerName();
			return text;
		}
		public virtual string GetContent()
		{
			string text = ((ConnectionProxy)this.reader).GetUserName();
			return text;
		}
		/// <summary>
		/// Returns the proxy's password.
		/// </summary>
		public virtual string GetTag()
		{
			string text = ((ConnectionProxy)this.reader).GetPassword();
			return text;
		}
		/// <summary>
		/// Replaces the proxy's connection string.
		/// </summary>
		public virtual void SetQuery(string value)
		{
			((ConnectionProxy)this.reader).SetConnectionString(value);
		}
		/// <summary>
		/// Sends "HasXPath=" plus the path to Interpret and converts the reply with StringUtil.ev,
		/// passing false as second argument.
		/// </summary>
		public virtual bool HasMatch(string path)
		{
			bool result = StringUtil.ev(((ConnectionProxy)this.reader).Interpret("HasXPath=" + path), false);
			return result;
		}
		public virtual string GetSource()
		{
			string text = ((ConnectionProxy)this.reader).GetDatabaseName();
			return text;
		}
		public virtual string GetTextValue()
		{
			string text = ((ConnectionProxy)this.reader).GetServerVersion();
			return text;
		}
		public virtual string GetOuterXml()
		{
			string text = ((ConnectionProxy)this.reader).GetClientVersion();
			return text;
		}
		/// <summary>
		/// GetAttribute and GetItemAt return restriction name and value at an index; GetChildCount
		/// returns the restriction count.
		/// </summary>
		public virtual string GetAttribute(int index)
		{
			string text = ((ConnectionProxy)this.reader).GetRestrictionName(index);
			return text;
		}
		public virtual int GetChildCount()
		{
			int result = ((ConnectionProxy)this.reader).GetRestrictionCount();
			return result;
		}
		public virtual string GetItemAt(int index)
		{
			string text = ((ConnectionProxy)this.reader).GetRestrictionValue(index);
			return text;
		}
	}
}
