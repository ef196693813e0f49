using System;

namespace SqlFunctions
{

/// <summary>
/// SPECIALIZED RESULT SET PROCESSOR FOR SELECT INTO STATEMENTS
/// </summary>
internal sealed class SelectIntoExporter : SelectQueryRewriter
{

	private EvdeFen.Sql.SqlTable _table;
	private string _database;

	/// <summary>
	/// Set only when the target location contains "://": the part before it picks the destination
	/// kind, the part after is its connection string.
	/// </summary>
	private string _database2;
	private string _source2;

	protected internal override void ApplyRewrites()
	{
		EvdeFen.Sql.SqlSelectIntoStatement @select = this.parser.GetSelectInto();

		this._table = @select.GetSelectIntoTable();

		this._database = @select.GetSelectIntoDatabase();

		string location = this._database;
		EvdeFen.Sql.SqlTable table = this._table;

		// APPLY VARIOUS FUNCTIONALITY BASED ON DATABASE , SCHEMA , TABLE
		if(StringUtil.IsNullOrEmpty(location))
			location = table.GetCatalog();

		if(StringUtil.IsNullOrEmpty(location))
			location = table.GetSchema();

		if(StringUtil.IsNullOrEmpty(location))
			location = table.GetName();

		string[] source = SplitSource(location);

		if(source != null && source.Length == 2)
		{
			this._database2 = source[0];
			this._source2 = source[1];
		}

		// For an export target, the parser is replaced by the inner SELECT alone, rebuilt in the
		// configured dialect or in Sqlite when none is set, so the INTO clause is never sent to
		// the source.
		if(!StringUtil.IsNullOrEmpty(this._database2))
		{
			object dialect = this.context.GetDbOptionValue(EvdeFen.Sql.DbOptions.Dialect);

			if(null == dialect)
			{
				parser = EvdeFen.Sql.SqlParser.Parse(EvdeFen.Sql.SqlBuilder.CreateBuilder("Sqlite").Build(@select.GetSelectStatement()));
			}
			else if(dialect is EvdeFen.Sql.Dialect)
			{
				parser = EvdeFen.Sql.SqlParser.Parse(EvdeFen.Sql.SqlBuilder.CreateBuilder((EvdeFen.Sql.Dialect)dialect).Build(@select.GetSelectStatement()), (EvdeFen.Sql.Dialect)dialect);
			}
			else
			{
				parser = EvdeFen.Sql.SqlParser.Parse(EvdeFen.Sql.SqlBuilder.CreateBuilder((string)dialect).Build(@select.GetSelectStatement()));
			}
		}


		base.ApplyRewrites();

	}

	protected internal override void OnPrepared()
	{
		base.OnPrepared();

		// Permission is checked only on the first run.
		if(isFirstRun && !this.context.HasProviderPermission(OperationFlags.SelectIntoFlag))
		{
			string scope = "SelectIntoStatement";
			string fmt = "The provider does not allow the \"{0}\" operation.";

			throw ErrorFactory.Create(scope, fmt, "SELECT INTO");
		}
	}

	/// <summary>
	/// executes a select into table for creating csv file defined by SqlSelectIntoStatement. This function has additional query execution that is needed for Data Export Provider.
	/// </summary>
	protected internal override EvdeFen.Sql.IResultSet ReadResult()
	{
		EvdeFen.Sql.IResultSet r = base.ReadResult();

		EvdeFen.Sql.IDataAccess daccess = null;
		EvdeFen.Sql.IResultSet destResultSet;

		// Without an export target the source rows are returned unchanged.
		if (StringUtil.IsNullOrEmpty(this._database2))
		{
			return r;
		}
		else
		{
			// SOURCE CONN
			try
			{
				ColumnOptions iter = null;
				ConnectionStringWriter b = new ConnectionStringWriter();
				ConnectionStringParser conn_itr = new ConnectionStringParser(this._source2);

				// Rebuilds the connection string from its parsed entries so the OutputBom flag,
				// true by default, can be appended.
				while((iter = conn_itr.ParseNext()) != null)
				{
					b.Append(iter.Name, iter.Label);
				}

				//NOTE: Data Export Provider specific code
				b.Append("OutputBom", StringUtil.BoolToString(this.context.GetBoolProperty("OutputBom", true)));

				this._source2 = b.GetConnectionString();

				// METADATA
				daccess = CreateDataAccess(this._database2, this._source2);
				daccess.Connect();

				EvdeFen.Sql.ColumnInfo[] cols = r.GetMetadata();

				// CREATE STATEMENT
				EvdeFen.Sql.SqlParser cr_stmt = EvdeFen.Sql.SqlParser.Parse(BuildCreateTableStatement(this._table, cols));

				// The CREATE TABLE runs on the destination before any insert; its result is closed
				// immediately.
				this.statement = daccess.CreateStatement(new EvdeFen.Sql.SQLQuery(cr_stmt, 1, null, null));
				EvdeFen.Sql.IResultSet strres = daccess.ExecuteQuery(this.statement, null, 0);
				strres.Close();

				// INSERT STATEMENT
				EvdeFen.Sql.SqlParser str_stmt = EvdeFen.Sql.SqlParser.Parse(BuildInsertStatement(this._table, cols));
				EvdeFen.Sql.SQLQuery str_sql = new EvdeFen.Sql.SQLQuery(str_stmt, 1, null, null);
				EvdeFen.Sql.IDataStatement dstre = daccess.CreateStatement(str_sql);

				daccess.PrepareQuery(dstre);

				// LOOP - INSERT ONE ROW AT A TIME
				EvdeFen.Sql.QueryParameterCollection parms = BuildParameters(cols);
				// Sums the rows affected by each insert; the returned result set carries this
				// count as its limit.
				int @out = 0;

				while(r.Next())
				{
					for(int i = 0; i < parms.Size(); i++)
					{
						// Parameters are filled by position, so result columns must keep the order
						// used in BuildParameters and BuildInsertStatement.
						parms.Get(i).SetValue(r.GetValue(i));
					}

					EvdeFen.Sql.IResultSet tmp = daccess.ExecuteQuery(dstre, parms, 0);
					@out += tmp.GetRowsAffected();
					tmp.Close();
				}

				// DISCONNECT
				daccess.Disconnect();
				daccess = null;

				// DISPLAY ONE ROW
				destResultSet = new ResultSetChain(this.context, null).WithLimit(@out).GetResultSet();
			}
			finally
			{
				// The source result set is closed even if connecting, creating or inserting fails;
				// the destination access is disconnected here if it was not already.
				r.Close();

				if(daccess != null)
				{
					daccess.Disconnect();
				}
			}

			return destResultSet;
		}
	}

	/// <summary>
	/// creates an equivalent create table statement
	/// </summary>
	private static string BuildCreateTableStatement(EvdeFen.Sql.SqlTable tb, EvdeFen.Sql.ColumnInfo[] columns)
	{
		EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();

		builder.SetCreateStatement(new EvdeFen.Sql.SqlCreateTableStatement(null));
		builder.SetTable(tb);

		EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> cols = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();

		for(int i = 0; i < columns.Length; i++)
		{
			EvdeFen.Sql.ColumnInfo col = columns[i];

			EvdeFen.Sql.SqlColumnDefinition def = new EvdeFen.Sql.SqlColumnDefinition();

			// The column alias becomes the destination column name, so the created table, the
			// insert statement and the parameters all share the same names.
			def.ColumnName = col.GetColumnAlias();  // put alias for select into method
			// Size and scale are passed as decimal strings, e.g. size 255 becomes "255".
			def.ColumnSize = "" + col.GetColumnSize();
			def.Scale = "" + col.GetScale();
			def.DataType = MapDataType(col.GetDataType());
			def.IsKey = col.GetIsKey();

			cols.Add(def);
		}

		// CREATE COLUMNS
		builder.SetCreateColumns(cols);

		string stmt = builder.Build();

		return stmt;
	}

	/// <summary>
	/// Type codes not listed fall back to VARCHAR.
	/// </summary>
	private static string MapDataType(int datatype)
	{
		switch (datatype)
		{
			case 16:
				return "VARCHAR";

			case 11:
				return "INT";

			case 12:
				return "BIGINT";

			case 10:
				return "SMALLINT";

			case 3:
				return "BIT";

			case 15:
				return "FLOAT";

			case 8:
				return "DOUBLE";

			case 7:
				return "DECIMAL";

			case 6:
				return "TIMESTAMP";

			case 5:
				return "DATE";

			case 17:
				return "TIME";

			case 1:
				return "BINARY";

			default:
				return "VARCHAR";

		}
	}

	/// <summary>
	/// builds INSERT statement with a parameter for each column
	/// </summary>
	/// <param name="tb">-- final destination table
	/// </param>
	/// <param name="columns">
	/// @return </param>
	private static string BuildInsertStatement(EvdeFen.Sql.SqlTable tb, EvdeFen.Sql.ColumnInfo[] columns)
	{
		// BUILDING INSERT STATEMENT:
		EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();

		builder.SetStatement(new EvdeFen.Sql.SqlInsertStatement(null));
		builder.SetTable(tb);

		EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> names = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();

		for(int i = 0; i < columns.Length; i++)
		{
			EvdeFen.Sql.ColumnInfo col = columns[i];

			// Each column gets a "?" placeholder; the same collection provides both the column
			// list and the values.
			names.Add(new EvdeFen.Sql.SqlGeneralColumn(col.GetColumnAlias(), new EvdeFen.Sql.SqlValueExpression("?")));
		}

		builder.SetColumns(names);
		builder.SetValues(names);

		string stmt = builder.Build();

		return stmt;
	}

	private static EvdeFen.Sql.QueryParameterCollection BuildParameters(EvdeFen.Sql.ColumnInfo[] columns)
	{
		EvdeFen.Sql.QueryParameterCollection parms = new EvdeFen.Sql.QueryParameterCollection();

		for(int i = 0; i < columns.Length; i++)
		{
			EvdeFen.Sql.ColumnInfo ci = columns[i];

			parms.Add(new EvdeFen.Sql.QueryParameter(ci.GetColumnAlias(), ci.GetDataType(), null));
		}

		return parms;
	}

	private static EvdeFen.Sql.IDataAccess CreateDataAccess(string table, string connection)
	{
		EvdeFen.Sql.IDataAccess f = null;

		DataConnection sqlProps = new PooledConnection("Data Export Provider");

		// The full connection string is also stored under "_connection" before the individual
		// properties are set.
		sqlProps.SetConnectionProperty("_connection", connection);

		ConnectionStringParser desttokenizer = new ConnectionStringParser(connection);

		ColumnOptions props = null;

		while(true)
		{

			// A parse failure stops reading properties without an error here; the problem surfaces
			// when the access connects.
			try
			{
				props = desttokenizer.ParseNext();

				if(props == null)
					break;

				sqlProps.SetConnectionProperty(props.Name, props.Label);
			}
			catch(System.Exception)
			{
				// invalid connection props
				// will be thrown when access tries to connect
				break;
			}
		}

		// Only "csv", in any case, is accepted as a destination; anything else throws.
		if(StringUtil2.EqualsIgnoreCase(table, "csv"))
		{
			f = new CsvDataAccess(sqlProps, null);
		}
		else
		{
			throw new LogException("", ErrorFactory.Format("Invalid database URL: '{0}'", table));
		}

		return f;
	}

	/// <summary>
	/// splits database name and source string by '://' and returns string array that contains those two.
	/// Returns null when the source has no '://'.
	/// </summary>
	private static string[] SplitSource(string source)
	{
		if (source != null)
		{
			string lowerCaseSource = source.ToLower();
			int split_point = lowerCaseSource.IndexOf("://");

			if (split_point > -1)
			{
				return new string[] {StringUtil2.Substring(source, 0, split_point), StringUtil2.Substring(source, split_point + 3, source.Length)};
			}
		}

		return null;
	}
}

}
