/*
 * Carries one run of a table-defining procedure: the raw procedure name, the argument map from the
 * form, and a result that starts as not succeeded with an empty message.
 */
namespace MongoDbProvider
{
   using System;
   using System.Collections.Generic;

   #region Class TableDefinitionJob

   /// <summary>
   /// Arguments for procedure defining a new table.
   /// </summary>
   internal class TableDefinitionJob : EventArgs {
	 internal TableDefinitionJob (String procedureName, Dictionary <String, String> parameters) {
		this.procedureName = procedureName;
		this.parameters = parameters;

		this.succeeded = false;
		this.message = "";
	 }

	 #region Members

	 public bool IsSucceeded () {
		bool result = this.succeeded;
		return result;
	 }

	 public String GetMessage () {
		// A null message is returned as "", so callers never get null.
		String result = this.message == null ? "" : this.message;
		return result;
	 }

	 #endregion

	 #region Class Data

	 private String procedureName;
	 private Dictionary <String, String> parameters;
	 private bool succeeded;
	 private String message;

	 #endregion
   }

   #endregion
}
