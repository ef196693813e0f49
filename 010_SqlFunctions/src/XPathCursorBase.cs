/*
 * Exposes table, column and index metadata through XPath-style getter names by forwarding every
 * call to Navigator cast to MetadataAdapter. Each method is a single call, and the names do not
 * match what they return: GetValue returns the column type, GetPrefix the column description, and
 * GetXml the remarks. Navigator must hold a MetadataAdapter before any method is called. A
 * different object type makes the cast throw InvalidCastException, and null makes the call throw
 * NullReferenceException. The class keeps no state of its own across calls, so each result
 * reflects the adapter at the moment of the call. Subclasses can override any of the virtual
 * getters to change a mapping.
 */
namespace SqlFunctions
{
	internal class XPathCursorBase
	{
		/// <summary>
		/// Set outside this class; every method treats it as a MetadataAdapter.
		/// </summary>
		protected internal object Navigator;

		private string[] cachedNames = null;
		private bool initialized = false;

		private string namespaceUri = "http://www.w3.org/XML/melmetro/namespace/";
		protected internal XPathCursorBase()
		{
		}

		/// <summary>
		/// GetCount, GetName, GetValue, GetPrefix and GetRawValue read column metadata by position:
		/// the count, label, type, description and type name.
		/// </summary>
		public virtual int GetCount()
		{
			int count = ((MetadataAdapter)Navigator).GetColumnCount();
			return count;
		}

		public virtual string GetName(int index)
		{
			string result = ((MetadataAdapter)Navigator).GetColumnLabelAt(index);
			return result;
		}

		public virtual string GetValue(int index)
		{
			string result = ((MetadataAdapter)Navigator).GetColumnType(index);
			return result;
		}

		public virtual string GetPrefix(int index)
		{
			string result = ((MetadataAdapter)Navigator).GetColumnDescription(index);
			return result;
		}

		public virtual string GetRawValue(int index)
		{
			string result = ((MetadataAdapter)Navigator).GetColumnTypeName(index);
			return result;
		}

		/// <summary>
		/// GetDepth, GetNameAt, GetLocalNameAt, GetUri and GetTextAt read index metadata: the
		/// count, name, column, filter and sort.
		/// </summary>
		public virtual int GetDepth()
		{
			int count = ((MetadataAdapter)Navigator).GetIndexCount();
			return count;
		}

		public virtual string GetNameAt(int index)
		{
			string result = ((MetadataAdapter)Navigator).GetIndexNameAt(index);
			return result;
		}

		public virtual string GetLocalNameAt(int index)
		{
			string result = ((MetadataAdapter)Navigator).GetIndexColumn(index);
			return result;
		}

		public virtual string GetUri(int index)
		{
			string result = ((MetadataAdapter)Navigator).GetIndexFilter(index);
			return result;
		}

		public virtual string GetTextAt(int index)
		{
			string result = ((MetadataAdapter)Navigator).GetIndexSort(index);
			return result;
		}

		/// <summary>
		/// GetText, GetLocalName, GetNodeType and GetBaseUri return the catalog, schema, table
		/// pattern and column pattern in that order.
		/// </summary>
		public virtual string GetText()
		{
			string result = ((MetadataAdapter)Navigator).GetCatalogName();
			return result;
		}

		public virtual string GetLocalName()
		{
			string result = ((MetadataAdapter)Navigator).GetSchemaName();
			return result;
		}

		public virtual string GetNodeType()
		{
			string result = ((MetadataAdapter)Navigator).GetTableNamePattern();
			return result;
		}

		public virtual string GetBaseUri()
		{
			string result = ((MetadataAdapter)Navigator).GetColumnPattern();
			return result;
		}

		/// <summary>
		/// The query string is passed to the adapter as its pattern.
		/// </summary>
		public virtual void SetQuery(string query)
		{
			((MetadataAdapter)Navigator).SetPattern(query);
		}

		/// <summary>
		/// Sends "HasXPath=" followed by the expression to ResolveAlias, and returns StringUtil.su
		/// of the reply with false as the second argument.
		/// </summary>
		public virtual bool HasXPathMatch(string xpath)
		{
			bool result = StringUtil.su(((MetadataAdapter)Navigator).ResolveAlias("HasXPath=" + xpath), false);
			return result;
		}

		public virtual string GetInnerText()
		{
			string result = ((MetadataAdapter)Navigator).GetKeyword();
			return result;
		}

		public virtual string GetXml()
		{
			string result = ((MetadataAdapter)Navigator).GetRemarks();
			return result;
		}

		public virtual string GetCurrentPath()
		{
			string result = ((MetadataAdapter)Navigator).GetIdentifierQuote();
			return result;
		}

		/// <summary>
		/// GetAttributeName, GetAttributeCount and GetLiteral read table metadata: the name, count
		/// and type.
		/// </summary>
		public virtual string GetAttributeName(int index)
		{
			string result = ((MetadataAdapter)Navigator).GetTableName(index);
			return result;
		}

		public virtual int GetAttributeCount()
		{
			int count = ((MetadataAdapter)Navigator).GetTableCount();
			return count;
		}

		public virtual string GetLiteral(int index)
		{
			string result = ((MetadataAdapter)Navigator).GetTableType(index);
			return result;
		}

		/// <summary>
		/// Public and writable, so any code can change it for every user of the class.
		/// </summary>
		public static string PathSeparator = "/";

	}
}
