/*
 * Carries a procedure name and its parameter values to the code that defines the table. It also
 * holds a success flag and result text, which start as false and empty.
 */
using System;
using System.Collections.Generic;

#pragma warning disable CS0108, CS0219, CS0693, CS0168, CS0169
namespace RedshiftProvider
{
	internal class TableDefinitionArgs : System.EventArgs
	{
		private string procedureName;

		private Dictionary<string, string> parameters;

		private bool successful;

		private string result;

		internal TableDefinitionArgs(string c, Dictionary<string, string> d)
		{
			this.procedureName = c;
			this.parameters = d;
			this.successful = false;
			this.result = "";
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public bool IsSuccessful()
		{
			bool result = this.successful;
			return result;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public string GetResult()
		{
			// A null result is reported as an empty string.
			string result = (this.result == null) ? "" : this.result;
			return result;
		}
	}
}
