/*
 * Implements XML_EXTRACT(xml, xpath[, delimiter]). It loads the XML, evaluates the XPath against
 * the document element and joins the inner text of matched nodes into one line, using a comma when
 * the delimiter is absent or empty. A null xml argument returns null, and an empty XPath skips
 * loading. Load or XPath errors are rethrown with the XPath in the message.
 */
using System;
using System.Xml;

namespace SqlFunctions {

	internal class XmlExtractFunction : ArgumentCheckedFunctionBase {

		public XmlExtractFunction() : base("XML_EXTRACT", 16, 2, 3) 
		{
		}
	
		public override object Evaluate(object[] parameters) {
			ValidateArgs(parameters);
			if (IsNullValue(parameters[0])) {
            	return null;
            }
	
			string xml = ValueConverter.ToText(parameters[0], null);
			string xpath = ValueConverter.ToText(parameters[1], null);
			string delim = "";
			if (parameters.Length >= GetMaxArgs()) {
				delim = ValueConverter.ToText(parameters[2], null);
			}
			
			ObjectList _array = new ObjectList();
			string delimitee = ",";
			if (!Utilities.IsNullOrEmpty(xpath)) {
				if (!Utilities.IsNullOrEmpty(delim)) {
					delimitee = delim;
				}
				
				try {
					XmlDocument doc = new XmlDocument();
					// With no resolver, LoadXml does not fetch external entities or DTDs.
					doc.XmlResolver = null;
					doc.LoadXml(xml);
					XmlNode root = doc.DocumentElement;
					XmlNodeList nodeList = root.SelectNodes(xpath);
					
					foreach ( XmlNode node in nodeList ) {
						_array.Add(node.InnerText);
					}
				} catch (Exception ex ) {
						throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("{0}  For xpath = {1}.", new object[] { Utilities.GetExceptionMessage(ex), xpath }), new object[0]);
				}
			}
			ObjectList result = new ObjectList();
			result.Add(_array);
			return Utilities.BuildCsvLine(result, delimitee, false);
		}		
	}

}
