/*
 * Describes one table-defining procedure as a name and an ordered list of parameter descriptors,
 * which the form reads by index. An index outside the list returns null, or false for the required
 * flag, instead of throwing. ToDisplayName turns camel-case names into the captions and combo box
 * text the form shows.
 */
namespace MongoDbProvider
{
   using System;
   using System.Collections.Generic;
   using System.Text;

   /// <summary>
   /// Wrapper around information about a stored procedure that defines a new table.
   /// Only indention is to be used in the context of form DefineNewTableForm.
   /// </summary>
   internal class ProcedureInfo {
	 #region Static Members

	 /// <summary>
	 /// Puts a space before every uppercase letter, then trims the spaces at the ends. For example,
	 /// "CreateTable" becomes "Create Table" and "ID" becomes "I D". Null or empty input returns
	 /// null.
	 /// </summary>
	 public static String ToDisplayName (String text) {
		String result;

		if (!String.IsNullOrEmpty (text)) {
		   StringBuilder builder = new StringBuilder ();

		   foreach (char character in text) {
			 if (Char.IsUpper (character)) {
			    builder.Append (" ");
			 }

			 builder.Append (character);
		   }

		   result = builder.ToString ().Trim (' ');
		} else {
		   result = null;
		}

		return result;
	 }

	 #endregion

	 #region Member

	 public String GetName () {
		String result = this.name;
		return result;
	 }

	 public override String ToString () {
		String result = ProcedureInfo.ToDisplayName (this.name);
		return result;
	 }

	 public Int32 GetParameterCount () {
		int result = this.parameters.Count;
		return result;
	 }

	 public String GetParameterName (int index) {
		String result;
		if (index > -1 && index < this.parameters.Count) {
		   result = this.parameters [index].Name;
		} else {
		   result = null;
		}

		return result;
	 }

	 /// <summary>
	 /// Splits the comma-separated Values and trims each part, so "a, b ,c" gives a, b and c. Null
	 /// Values returns null, which makes the form use a text box. An empty string gives one empty
	 /// item, which still produces a combo box.
	 /// </summary>
	 public String [] GetParameterValues (int index) {
		String [] result;

		if (index > -1 && index < this.parameters.Count) {
		   String values = this.parameters [index].Values;
		   if (values != null) {
			 String [] parts = values.Split (',');

			 List <String> items = new List <String> ();
			 foreach (String part in parts) {
			    items.Add (part.Trim (' '));
			 }

			 result = items.ToArray ();
		   } else {
			 result = null;
		   }
		} else {
		   result = null;
		}

		return result;
	 }

	 public String GetParameterDefault (int index) {
		String result;
		if (index > -1 && index < this.parameters.Count) {
		   result = this.parameters [index].DefaultValue;
		} else {
		   result = null;
		}

		return result;
	 }

	 public String GetParameterToolTip (int index) {
		String result;
		if (index > -1 && index < this.parameters.Count) {
		   result = this.parameters [index].ToolTip;
		} else {
		   result = null;
		}

		return result;
	 }

	 public bool IsParameterRequired (int index) {
		bool result;
		if (index > -1 && index < this.parameters.Count) {
		   result = this.parameters [index].IsRequired;
		} else {
		   result = false;
		}

		return result;
	 }
	 #endregion

	 #region Class Data

	 private struct ParameterDescriptor {
	    public String Name;
	    public String Values;
	    public String DefaultValue;
	    public String ToolTip;
	    public bool IsRequired;
	 }

	 private String name;
	 private List <ParameterDescriptor> parameters;		// Parameter information: name, possible values, default value.

	 #endregion
   }
}
