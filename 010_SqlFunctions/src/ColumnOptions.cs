/*
 * Carries Name, Kind and Label as three public string fields with no behavior; callers set and
 * read them directly, and all three start as null.
 */
using EvdeFen.Sql;
using System.CodeDom.Compiler;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Transactions;
using System.Windows.Forms;

namespace SqlFunctions
{
	internal class ColumnOptions
	{
		public ColumnOptions()
		{
		}

		public string Name;

		public string Kind;

		public string Label;
	}
}
