/*
 * Keeps replicate-run status rows in a SQLite table, and also holds a set of scalar SQL functions
 * that work on strings. ReplicateStatusTable.Create returns a configured instance. Its
 * SelectStatus builds an _id key from the statement, the connection and the data access, then
 * reads the matching row. A returned ReplicateRow points back to its owning table, so InsertRow
 * and UpdateRow read each value by name through GetFieldValue, which maps names to fixed
 * positions. For the functions, FunctionBase.Invoke merges values and parameters into one argument
 * array for Evaluate, each subclass checks the argument count and returns its result as text, and
 * GetInfoXml describes the function's signature.
 */
using System;
using EvdeFen.Sql;
using System.Data;

namespace SqlFunctions {
	/// <summary>
	/// Query methods use the four fields that only Create sets; an instance made with the default
	/// constructor has them all null.
	/// </summary>
	internal sealed class ReplicateStatusTable : MrV
	{
		/// <summary>
		/// Read only when SelectStatus builds the properties part of the row key; every statement
		/// runs through dataAccess, and table names the target table.
		/// </summary>
		private ConnectionBase connection;
		private IDataAccess dataAccess;
		private CacheSettings settings;
		private SqlTable table;

		public override bool IsOwnType() {
			// True only when the object returned by StatusTable.W() is a ReplicateStatusTable
			// instance.
			return StatusTable.W() is ReplicateStatusTable;
		}

		public override bool MatchesColumns(ColumnInfo[] columns) {
			// Compares the caller's schema against the fixed Columns layout, which GetFieldValue
			// and the positional placeholders depend on.
			return MrV.W(Columns, columns);
		}

		public override MrV Create(ConnectionBase conn, IDataAccess access, SqlTable statusTable, CacheSettings cacheSettings) {
			// Returns a new instance; the object Create is called on keeps its own fields
			// unchanged.
			ReplicateStatusTable instance = new ReplicateStatusTable();
			instance.connection = conn;
			instance.dataAccess = access;
			instance.table = statusTable;
			instance.settings = cacheSettings;
			return instance;
		}

		public override void CreateTable() {
			SqlCollection<SqlColumnDefinition> sqlCollection = new SqlCollection<SqlColumnDefinition>();
			ColumnInfo[] columns = Columns;
			// One column definition per entry in Columns, in array order, so the created table has
			// the same column order that GetFieldValue assumes.
			foreach (ColumnInfo columnInfo in columns) {
				sqlCollection.Add(TableHelper.ToColumnDefinition(columnInfo));
			}
			SqlCreateTableStatement sqlCreateTableStatement = new SqlCreateTableStatement(null);
			sqlCreateTableStatement.SetColumnDefinition(sqlCollection);
			sqlCreateTableStatement.SetTable(table);
			// The statement is turned into SQLite text and then parsed again at the next step so
			// it can be wrapped in an SQLQuery.
			string text = SqlBuilder.CreateBuilder("Sqlite").Build(sqlCreateTableStatement);
			IResultSet resultSet = null;
			try {
				resultSet = dataAccess.ExecuteQuery(new SQLQuery(SqlParser.Parse(text)), null);
			}
			finally {
				// An exception from Close is ignored so that it cannot replace an exception
				// already thrown by ExecuteQuery, since an exception in finally would override it.
				if (resultSet != null) {
					try {
						resultSet.Close();
					}
					catch (Exception) {
					}
				}
			}
		}

		public override void Reset() {
			// Drops the table instead of deleting its rows, so the table must be created again
			// before InsertRow or SelectStatus can succeed.
			TableHelper.DropTable(dataAccess, table, false);
		}

		public override ReplicateRow SelectStatus(SqlReplicateStatement statement, string source, string destination) {
			// Selects every column in Columns order, so the returned values array lines up with
			// the indexes used in GetFieldValue.
			string format = "SELECT {0} FROM {1} WHERE _id = @p1";
			string[] args = new string[2] { MrV.I(Columns), table.GetFullName() };
			string text = Utilities.FormatWithArgs(format, args);
			string propertiesKey = ReplicateStatusStore.BuildKeyFromProperties(connection);
			string configKey = ReplicateStatusStore.BuildConfigKey(dataAccess);
			// The lookup id comes from three inputs: the replicate key of the statement, a key
			// built from the connection and a key built from the data access.
			string id = ReplicateStatusStore.ComputeKey(GetReplicateKey(statement), propertiesKey, configKey);
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			// Type 16 matches the data type declared for the _id column in Columns.
			queryParameterCollection.Add(new QueryParameter("@p1", 16, id));
			object[] values = MrV.A(dataAccess, text, queryParameterCollection);
			// A null result means no row has this id, and the caller gets null instead of an empty
			// row.
			if (values != null) {
				ReplicateRow row = new ReplicateRow(Columns, values);
				// Owner and statement are attached so that later GetValue calls on the row resolve
				// names through this table's GetFieldValue.
				row.SetOwner(this);
				row.SetStatement(statement);
				return row;
			}
			return null;
		}

		public override void InsertRow(ReplicateRow row) {
			SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			int i = 0;
			// Placeholders are numbered from one in column order. For example, _id becomes @p1 and
			// Other, the eleventh column, becomes @p11.
			for (int count = Columns.Length; i < count; i++) {
				ColumnInfo columnInfo = Columns[i];
				sqlCollection.Add(new SqlGeneralColumn(columnInfo.GetColumnName(), new SqlValueExpression("@p" + (i + 1))));
				// Each value is fetched by column name through row.GetValue, so the row needs an
				// owner set with SetOwner or this call fails.
				queryParameterCollection.Add(new QueryParameter("p" + (i + 1), columnInfo.GetDataType(), row.GetValue(columnInfo.GetColumnName())));
			}
			SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
			sqlBuilder.SetBuildOptions(RebuildOptions.SQLite);
			SqlInsertStatement sqlInsertStatement = new SqlInsertStatement(null);
			sqlInsertStatement.SetTable(table);
			sqlInsertStatement.SetColumns(sqlCollection);
			IResultSet resultSet = null;
			try {
				// The insert is built as text with SQLite options, parsed again and run with the
				// parameter collection filled in the loop.
				SQLQuery query = new SQLQuery(SqlParser.Parse(sqlBuilder.Build(sqlInsertStatement)));
				resultSet = dataAccess.ExecuteQuery(query, queryParameterCollection);
			}
			finally {
				if (resultSet != null) {
					try {
						resultSet.Close();
					}
					catch (Exception) {
					}
				}
			}
		}

		public override void UpdateRow(ReplicateRow row) {
			SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			// The SET list comes from the row's own columns, not from the static Columns array, so
			// a row built with fewer columns updates only those.
			ColumnInfo[] columns = row.GetColumns();
			int i = 0;
			int count = columns.Length;
			while (i < count) {
				ColumnInfo columnInfo = columns[i];
				sqlCollection.Add(new SqlGeneralColumn(columnInfo.GetColumnName(), new SqlValueExpression("@p" + (i + 1))));
				queryParameterCollection.Add(new QueryParameter("p" + (i + 1), columnInfo.GetDataType(), row.GetValue(columnInfo.GetColumnName())));
				i++;
			}
			// The first entry of Columns, _id, is the key column for the WHERE clause.
			ColumnInfo keyColumn = Columns[0];
			// Size is read both here and in the next line before the key parameter is added, so
			// the placeholder and its parameter get the same number. With all 11 columns in SET,
			// the key becomes @p12. Adding the parameter first would shift the number by one.
			SqlCriteria condition = new SqlCriteria(new SqlGeneralColumn(keyColumn.GetColumnName()), ComparisonType.EQUAL, new SqlValueExpression("@p" + (queryParameterCollection.Size() + 1)));
			queryParameterCollection.Add(new QueryParameter("p" + (queryParameterCollection.Size() + 1), keyColumn.GetDataType(), row.GetValue(keyColumn.GetColumnName())));
			SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
			sqlBuilder.SetBuildOptions(RebuildOptions.SQLite);
			SqlUpdateStatement sqlUpdateStatement = new SqlUpdateStatement(null);
			sqlUpdateStatement.SetTable(table);
			sqlUpdateStatement.SetColumns(sqlCollection);
			sqlUpdateStatement.AddCondition(condition);
			IResultSet resultSet = null;
			try {
				SQLQuery query = new SQLQuery(SqlParser.Parse(sqlBuilder.Build(sqlUpdateStatement)));
				resultSet = dataAccess.ExecuteQuery(query, queryParameterCollection);
			}
			finally {
				if (resultSet != null) {
					try {
						resultSet.Close();
					}
					catch (Exception) {
					}
				}
			}
		}

		public override object GetFieldValue(string field, ReplicateRow row) {
			// Names are compared case-sensitively. Each index equals the column's position in
			// Columns, so _id is 0 and Other is 10. A values array shorter than 11 fails on the
			// higher indexes.
			if (field.Equals("_id")) {
				return row.Values[0];
			}
			if (field.Equals("ReplicateId")) {
				return row.Values[1];
			}
			if (field.Equals("Source")) {
				return row.Values[2];
			}
			if (field.Equals("Destination")) {
				return row.Values[3];
			}
			if (field.Equals("Query")) {
				return row.Values[4];
			}
			if (field.Equals("LastModTime")) {
				return row.Values[5];
			}
			if (field.Equals("LastRunTime")) {
				return row.Values[6];
			}
			if (field.Equals("Status")) {
				return row.Values[7];
			}
			if (field.Equals("Info")) {
				return row.Values[8];
			}
			if (field.Equals("AffectedRows")) {
				return row.Values[9];
			}
			if (field.Equals("Other")) {
				return row.Values[10];
			}
			// Any name outside the eleven known columns ends here; a null field name fails earlier
			// on the Equals call.
			throw new Exception("Unknown status table field.");
		}

		private static string GetReplicateKey(SqlReplicateStatement statement) {
			// An explicit replicate-id option on the statement is used as the key as it stands.
			string text = ReplicateStatusStore.GetReplicateIdOption(statement.GetOptions());
			if (text == null) {
				// Options are cleared on a clone, not on the caller's statement, so the computed
				// key does not depend on the options.
				SqlReplicateStatement sqlReplicateStatement = (SqlReplicateStatement)statement.Clone();
				sqlReplicateStatement.SetOptions(new SqlCollection<SqlCacheOption>());
				text = ReplicateStatusStore.ComputeStatementKey(sqlReplicateStatement);
			}
			return text;
		}

		/// <summary>
		/// Position in this array defines the value index used by GetFieldValue, and _id must stay
		/// first because UpdateRow uses entry 0 as the key.
		/// </summary>
		protected internal static ColumnInfo[] Columns = new ColumnInfo[11]
		{
			new ColumnInfo(1, "", "", "", "", "_id", null, 16, 255, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(2, "", "", "", "", "ReplicateId", null, 16, 255, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(3, "", "", "", "", "Source", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(4, "", "", "", "", "Destination", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(5, "", "", "", "", "Query", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(6, "", "", "", "", "LastModTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(7, "", "", "", "", "LastRunTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(8, "", "", "", "", "Status", null, 16, 1, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(9, "", "", "", "", "Info", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(10, "", "", "", "", "AffectedRows", null, 11, 11, 10, 0, false, false, false, true, true, false, false, null, null, null),
			new ColumnInfo(11, "", "", "", "", "Other", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null)
		};
	}
	/// <summary>
	/// Holds parallel column and value arrays; the meaning of each value by name is decided by the
	/// owning status table, not by the row.
	/// </summary>
	internal sealed class ReplicateRow
	{
		protected internal ColumnInfo[] Columns;

		protected internal object[] Values;

		private SqlReplicateStatement statement;

		private MrV owner;

		/// <summary>
		/// The arrays are stored as given, with no length check and no copy made here.
		/// </summary>
		public ReplicateRow(ColumnInfo[] columns, object[] values) {
			Columns = columns;
			Values = values;
		}

		public void SetStatement(SqlReplicateStatement replicateStatement) {
			statement = replicateStatement;
		}

		public SqlReplicateStatement GetStatement() {
			return statement;
		}

		public void SetOwner(MrV statusTable) {
			owner = statusTable;
		}

		public ColumnInfo[] GetColumns() {
			return Columns;
		}

		public object GetValue(string name) {
			// Needs SetOwner to have been called; with no owner this throws a
			// NullReferenceException.
			return owner.GetFieldValue(name, this);
		}
	}
	/// <summary>
	/// Subclasses supply the table metadata; DataAccess must be assigned before CreateTable runs,
	/// because both the drop and the create use it.
	/// </summary>
	internal abstract class SqlTableCreator
	{
		protected internal IDataAccess DataAccess;

		protected internal abstract ColumnSet[] GetUniqueKeys();

		protected internal abstract string GetTableName();

		protected internal abstract string GetDatabaseName();

		protected internal abstract string GetDescription();

		protected internal virtual SqlTable CreateTable(SqlTable table, ColumnSpec[] specs) {
			// Drops any existing table with this name first, so all its rows are lost before the
			// new definition is created.
			PrepareTable(table);
			SqlCreateTableStatement sqlCreateTableStatement = new SqlCreateTableStatement(null);
			sqlCreateTableStatement.SetTable(table);
			SqlCollection<SqlColumnDefinition> sqlCollection = new SqlCollection<SqlColumnDefinition>();
			ColumnSpec[] array = specs;
			foreach (ColumnSpec spec in array) {
				SqlColumnDefinition sqlColumnDefinition = new SqlColumnDefinition();
				sqlColumnDefinition.ColumnName = spec.ColumnName;
				// The size goes into the definition as text. For example, a spec with Size 50
				// gives the column size string "50".
				sqlColumnDefinition.ColumnSize = "" + spec.Size;
				sqlColumnDefinition.DataType = SqlUtilities.GetSqlType(spec.DataType);
				sqlCollection.Add(sqlColumnDefinition);
			}
			sqlCreateTableStatement.SetColumnDefinition(sqlCollection);
			SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
			sqlBuilder.SetStatement(sqlCreateTableStatement);
			// Uses the default builder options, unlike ReplicateStatusTable, which asks for SQLite
			// output explicitly.
			ExecuteStatement(sqlBuilder.Build(), new QueryParameterCollection());
			// Returns the same SqlTable object it was given.
			return table;
		}

		protected internal void PrepareTable(SqlTable table) {
			TableHelper.DropTableIfExists(DataAccess, table);
		}

		private void ExecuteStatement(string sql, QueryParameterCollection parameters) {
			IResultSet resultSet = null;
			try {
				resultSet = DataAccess.ExecuteQuery(new SQLQuery(SqlParser.Parse(sql)), parameters);
			}
			finally {
				if (resultSet != null) {
					// Close is not wrapped here, so an exception from it propagates and would
					// replace any exception thrown by ExecuteQuery.
					resultSet.Close();
				}
			}
		}

		/// <summary>
		/// A unique key described as an ordered list of column specs.
		/// </summary>
		public sealed class ColumnSet
		{
			public ColumnSpec[] Columns;

			public bool MatchesColumnNames(ColumnInfo[] columns) {
				// A null or differently sized list never matches.
				if (columns == null || columns.Length != Columns.Length) {
					return false;
				}
				for (int i = 0; i < columns.Length; i++) {
					// Names are compared position by position, ignoring case. For example, ID,Name
					// matches id,name, but name,id does not match.
					if (!Utilities.EqualsIgnoreCase(columns[i].GetColumnName(), Columns[i].ColumnName)) {
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Plain data holder; DataType is mapped through SqlUtilities.GetSqlType and Size is
		/// written as text when the table is created.
		/// </summary>
		public sealed class ColumnSpec
		{
			public string ColumnName;

			public int DataType;

			public int Size;
		}
	}
	/// <summary>
	/// Subclasses implement Evaluate on one flat argument list, and callers normally go through
	/// Invoke.
	/// </summary>
	internal abstract class FunctionBase
	{
		public abstract string Evaluate(string[] args);

		/// <summary>
		/// Values come first, then parameters. For example, values a and parameters b,c give
		/// Evaluate the array a,b,c. Values may be null or empty and are then skipped, but
		/// parameters must not be null because its Length is read directly.
		/// </summary>
		public string Invoke(string[] values, string[] parameters) {
			ItemList<string> items = new ItemList<string>();
			if (values != null && values.Length > 0) {
				string[] array = values;
				foreach (string item in array) {
					items.Add(item);
				}
			}
			if (parameters.Length > 0) {
				string[] array = parameters;
				foreach (string item2 in array) {
					items.Add(item2);
				}
			}
			string[] allArgs = new string[0];
			allArgs = items.ToArrayOf(typeof(string));
			return Evaluate(allArgs);
		}
	}
	internal class AbsFunction : FunctionBase, IAttributeFormatter
	{
		public string GetInfoXml() {
			return "<mirorel:info title='ABS ( numeric_expression )' desc='Returns the absolute (positive) value of the specified numeric expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The absolute (positive) value of the specified numeric expression.' xs:type='double'/></mirorel:info>";
		}

		/// <summary>
		/// Requires exactly one argument. The text is converted by MGA.U into the one-slot array,
		/// and a conversion failure is passed to MGA.c.
		/// </summary>
		public override string Evaluate(string[] args) {
			if (args.Length != 1) {
				throw MQk.e("ABS", "You must set one parameter.");
			}
			double[] values = new double[1];
			if (!MGA.U(args[0], values)) {
				MGA.c("ABS", args[0]);
			}
			// Converts the double with the default ToString, so the text follows the current
			// culture; for example, -2.5 gives 2.5 with a dot separator.
			return "" + Math.Abs(values[0]);
		}
	}
	internal class AcosFunction : FunctionBase, IAttributeFormatter
	{
		public string GetInfoXml() {
			return "<mirorel:info title='ACOS ( float_expression )' desc='Returns the arc cosine, the angle in radians whose cosine is the specified float expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression that specifies the cosine of the angle to be returned. Values outside the range from -1 to 1 return null.' req=true /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) {
			if (args.Length != 1) {
				throw MQk.e("ACOS", "You must set one parameter.");
			}
			// The argument is parsed as a float, not a double, before being widened for Math.Acos.
			float[] values = new float[1];
			if (!MGA.x(args[0], values)) {
				MGA.h("ACOS", args[0]);
			}
			// Inputs outside -1 to 1 return null instead of a number; 0.5 gives about 1.0472.
			if (-1f > values[0] || values[0] > 1f) {
				return null;
			}
			return "" + Math.Acos(values[0]);
		}
	}
	internal class AsciiFunction : FunctionBase, IAttributeFormatter
	{
		public string GetInfoXml() {
			return "<mirorel:info title='ASCII(character_expression)' desc='Returns the ASCII code value of the left-most character of the character expression.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true' /><output desc='The ASCII code value of the left-most character of the character expression.' xs:type='int'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) {
			// No argument or a null first argument yields "0".
			if (args.Length <= 0 || args[0] == null) {
				return "" + 0;
			}
			// Takes the first UTF-16 code unit, so "Abc" gives 65 and "é" gives 233. An empty
			// string throws an index error here.
			char c = args[0][0];
			return "" + (int)c;
		}
	}
	internal class AsinFunction : FunctionBase, IAttributeFormatter
	{
		public string GetInfoXml() {
			return "<mirorel:info title='ASIN ( float_expression )' desc='Returns the arc sine, the angle in radians whose sine is the specified float expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression that specifies the sine of the angle to be returned. Values outside the range from -1 to 1 return null.' required='true' /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) {
			if (args.Length != 1) {
				throw MQk.e("ASIN", "You must set one parameter.");
			}
			double[] values = new double[1];
			if (!MGA.U(args[0], values)) {
				MGA.c("ASIN", args[0]);
			}
			// No range check here; Math.Asin returns NaN for inputs outside -1 to 1, and NaN is
			// then turned into text.
			return "" + Math.Asin(values[0]);
		}
	}
	internal class AtanFunction : FunctionBase, IAttributeFormatter
	{
		public string GetInfoXml() {
			return "<mirorel:info title='ATAN ( float_expression )' desc='Returns the arc tangent, the angle in radians whose tangent is the specified float expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression that specifies the tangent of the angle to be returned.' required='true' /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) {
			if (args.Length != 1) {
				throw MQk.e("ATAN", "You must set one parameter.");
			}
			double[] values = new double[1];
			if (!MGA.U(args[0], values)) {
				MGA.c("ATAN", args[0]);
			}
			// For example, 1 gives about 0.7854, which is pi divided by 4.
			return "" + Math.Atan(values[0]);
		}
	}
	internal class Atan2Function : FunctionBase, IAttributeFormatter
	{
		public string GetInfoXml() {
			return "<mirorel:info title='ATN2 ( float_expression1 , float_expression2 )' desc='Returns the angle in radians between the positive x-axis and the ray from the origin to the point (y, x) where x and y are the values of the two specified float expressions.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression1' desc='The float expression that is the y-coordinate.' required='true' /><input name='float_expression2' desc='The float expression that is the x-coordinate.' required='true' /><output desc='The angle in radians between the two coordinates.' xs:type='double'/></mirorel:info>";
		}

		/// <summary>
		/// The first argument is y and the second is x. For example, 1,1 gives about 0.7854 and
		/// 0,-1 gives pi.
		/// </summary>
		public override string Evaluate(string[] args) {
			if (args.Length != 2) {
				throw MQk.e("ATN2", "Two parameters are required.");
			}
			double[] values = new double[1];
			if (!MGA.U(args[0], values)) {
				MGA.c("ATN2", args[0]);
			}
			// Both arguments are parsed into the same one-slot array, so y is copied out before the
			// second parse overwrites it.
			double y = values[0];
			if (!MGA.U(args[1], values)) {
				MGA.c("ATN2", args[1]);
			}
			double x = values[0];
			return "" + Math.Atan2(y, x);
		}
	}
	internal class CeilingFunction : FunctionBase, IAttributeFormatter
	{
		public string GetInfoXml() {
			return "<mirorel:info title='CEILING ( numeric_expression )' desc='Returns the smallest integer greater than or equal to the specified numeric expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The smallest integer greater than or equal to the specified numeric expression.' xs:type='int'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) {
			// Needs at least one argument; any extra arguments are ignored.
			if (args.Length < 1) {
				throw MQk.e("CEILING", "At least one parameter is required.");
			}
			double[] values = new double[1];
			if (!MGA.U(args[0], values)) {
				MGA.c("CEILING", args[0]);
			}
			return "" + MGA.B(values[0]);
		}
	}
	internal class CharFunction : FunctionBase, IAttributeFormatter
	{
		public string GetInfoXml() {
			return "<mirorel:info title='CHAR(integer_expression)' desc='Converts the integer ASCII code to the corresponding character.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='integer_expression' desc='The integer from 0 through 255.' req=true /><output desc='The character corresponding to the specified ASCII code. A value of null is returned if the integer is not in the range from 0 to 255.'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) {
			if (args.Length != 1) {
				throw new DetailedException("CHAR", MQk.J("You must set one parameter."));
			}
			// A null argument returns a one-character string holding the NUL character.
			if (args[0] == null) {
				return "" + '\0';
			}
			int code = -1;
			try {
				// A parse failure, including overflow, is swallowed and leaves code at -1, which
				// falls through to the null result.
				code = int.Parse(args[0]);
			}
			catch (Exception) {
			}
			// For example, 65 gives "A", while 300 or abc gives null.
			if (code >= 0 && code <= 255) {
				return "" + (char)code;
			}
			return null;
		}
	}
	internal class CharIndexFunction : FunctionBase, IAttributeFormatter
	{
		/// <summary>
		/// A single static instance is shared by every call and every CharIndexFunction object.
		/// </summary>
		private static LFindFormatter finder = new LFindFormatter();

		public string GetInfoXml() {
			return "<mirorel:info title='CHARINDEX(expressionToFind ,expressionToSearch [,start_location ])' desc='Returns the starting position of the specified expression in the character string.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='expressionToFind' desc='The character expression to find.' req=true/><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req=true/><input name='start_location' desc='The optional character position to start searching for expressionToFind in expressionToSearch.'/><output desc='The starting position if found. Otherwise, returns -1.' xs:type='int'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) {
			if (args.Length < 2) {
				throw MQk.e(Utilities.GetTypeName(this), "You must set at least two parameters.");
			}
			if (args.Length > 3) {
				throw MQk.e(Utilities.GetTypeName(this), "You can set at most three parameters.");
			}
			object result;
			if (args.Length == 2) {
				LFindFormatter formatter = finder;
				string text = args[1];
				string[] array = new string[1];
				array[0] = args[0];
				result = formatter.aX(text, array);
			}
			else {
				LFindFormatter formatter2 = finder;
				string text2 = args[1];
				string[] array = new string[2];
				array[0] = args[0];
				array[1] = args[2];
				result = formatter2.aX(text2, array);
			}
			return (string)result;
		}
	}
	internal class ConcatFunction : FunctionBase, IAttributeFormatter
	{
		public string GetInfoXml() {
			return "<mirorel:info title='CONCAT(string_value1, string_value2 [, string_valueN])' desc='Returns the string that is the concatenation of two or more string values.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='string_value1' desc='The first string to be concatenated.' req=true/><input name='string_value2' desc='The second string to be concatenated.' req=true/><input name='*' desc='The optional additional strings to be concatenated.' /><output desc='The concatenated string.' /></mirorel:info>";
		}

		public override string Evaluate(string[] args) {
			// No argument-count check, so any number of strings, including none, are joined with
			// no separator.
			return Utilities.JoinValues("", args);
		}
	}
	internal class ContainsFunction : FunctionBase, IAttributeFormatter
	{
		private static ContainsFormatter formatter = new ContainsFormatter();

		public string GetInfoXml() {
			return "<mirorel:info title='CONTAINS(expressionToSearch, expressionToFind)' desc='Returns 1 if expressionToFind is found within expressionToSearch; otherwise, 0.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req='true'/><input name='expressionToFind' desc='The character expression to find.' req='true'/><output desc='Returns 1 if expressionToFind is found within expressionToSearch; otherwise, 0.' xs:type='int'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) {
			if (args.Length != 2) {
				throw MQk.e(Utilities.GetTypeName(this), "Two parameters are required.");
			}
			// The string to search is the formatter input; the string to find is passed along with
			// the literal result texts "1" and "0".
			return formatter.aX(args[0], new string[3] { args[1], "1", "0" });
		}
	}
	internal class CosFunction : FunctionBase, IAttributeFormatter
	{
		public string GetInfoXml() {
			return "<mirorel:info title='COS ( float_expression )' desc='Returns the trigonometric cosine of the specified angle in radians in the specified expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression of the specified angle in radians.' required='true' /><output desc='The trigonometric cosine of the angle.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) {
			// Needs at least one argument and ignores the rest; for example, 0 gives "1".
			if (args.Length < 1) {
				throw MQk.e("COS", "You must set one parameter.");
			}
			double[] values = new double[1];
			if (!MGA.U(args[0], values)) {
				MGA.c("COS", args[0]);
			}
			return "" + Math.Cos(values[0]);
		}
	}
	internal class CotFunction : FunctionBase, IAttributeFormatter
	{
		public string GetInfoXml() {
			return "<mirorel:info title='COT ( float_expression )' desc='Returns the trigonometric cotangent of the angle in radians specified by float_expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression of the angle in radians.' required='true' /><output desc='Returns the trigonometric cotangent of the angle in radians.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) {
			if (args.Length < 1) {
				throw MQk.e("COT", "You must set one parameter.");
			}
			double[] values = new double[1];
			if (!MGA.U(args[0], values)) {
				MGA.c("COT", args[0]);
			}
			// Computed as cosine over sine. At 0 the sine is 0, and the double division gives
			// infinity as text; pi divided by 4 gives about 1.
			return "" + Math.Cos(values[0]) / Math.Sin(values[0]);
		}
	}
	internal class CurrentDateFunction : FunctionBase, IAttributeFormatter
	{
		public string GetInfoXml() {
			return "<mirorel:info title='CURRENT_DATE()' desc='Returns the current datetime value.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name='outputformat' desc='The format specifier. Valid specifiers: d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' /><output desc='Returns the current system time stamp.' xs:type='datetime'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) {
			// Accepts zero or one argument, and the single argument is a format specifier.
			if (args.Length > 1) {
				throw MQk.e("current_date", "You must set one parameter.");
			}
			// Without an argument, the "G" format is used.
			return FlexibleDateTime.Now().Format((args != null && args.Length > 0) ? args[0] : "G");
		}
	}
	internal class CurrentTimestampFunction : FunctionBase, IAttributeFormatter
	{
		private static DateFormatter formatter = new DateFormatter();

		/// <summary>
		/// Virtual, so a subclass can replace the description while keeping the same evaluation.
		/// </summary>
		public virtual string GetInfoXml() {
			return "<mirorel:info title='CURRENT_TIMESTAMP()' desc='Returns the current time stamp of the database system as a datetime value. This value is equal to GETDATE and SYSDATETIME.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><output desc='Returns the current system time stamp as a datetime value.' xs:type='datetime'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) {
			// Any argument is rejected.
			if (args.Length > 0) {
				throw MQk.e(Utilities.GetTypeName(this), "No parameters are accepted.");
			}
			// The shared DateFormatter is called with an empty input and no options, so its own
			// default output is the result.
			return formatter.aX("", new string[0]);
		}
	}
}
