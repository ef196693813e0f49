using EvdeFen.Sql;
using EvdeFen;

using System;

namespace MongoDbProvider
{
	sealed class SelectIntoCommand : SelectCommand3
	{
        
		private EvdeFen.Sql.SqlTable targetTable;
		private string targetDatabase;
		/// <summary>
		/// scheme stays null when the target has no :// marker, which keeps OpenResultSet on the
		/// plain select path.
		/// </summary>
		private string scheme;
        private string connectionString;

        protected internal override void  InitializeStatement()
        {
            EvdeFen.Sql.SqlSelectIntoStatement selectinto = Parser.GetSelectInto();
            this.targetTable = selectinto.GetSelectIntoTable();
            this.targetDatabase = selectinto.GetSelectIntoDatabase();
            
            string target = this.targetDatabase;
            EvdeFen.Sql.SqlTable targetname = this.targetTable;
            // The first non-empty value among the INTO database, catalog, schema and table name
            // becomes the target.
            if (StringUtil.IsEmpty(target))
            {
                target = targetname.GetCatalog();
            }
			
            if (StringUtil.IsEmpty(target))
            {
                target = targetname.GetSchema();
            }
			
            if (StringUtil.IsEmpty(target))
            {
                target = targetname.GetName();
            }


            string[] parts = SplitUrl(target);
            if ((parts != null) && (parts.Length == 2))
            {
                this.scheme = parts[0];
                this.connectionString = parts[1];
            }
			
            if (!StringUtil.IsEmpty(this.scheme))
            {
                // The inner SELECT is re-rendered and parsed again. With no Dialect option the
                // Sqlite builder is used. A Dialect object is used for both building and parsing,
                // and any other value is cast to a dialect name string.
                object dialect = Context.GetRawOption(DbOptions.Dialect);
                if (null == dialect)
                {
                    Parser = 
EvdeFen.Sql.SqlParser.Parse(EvdeFen.Sql.SqlBuilder.CreateBuilder("Sqlite").Build((EvdeFen.Sql.SqlStatement)selectinto.GetSelectStatement()));
                }
                else if (dialect is Dialect)
                {
                    Parser = 
EvdeFen.Sql.SqlParser.Parse(EvdeFen.Sql.SqlBuilder.CreateBuilder((Dialect)dialect).Build((EvdeFen.Sql.SqlStatement)selectinto.GetSelectStatement()), (Dialect)dialect);
                }
                else
                {
                    Parser = 
EvdeFen.Sql.SqlParser.Parse(EvdeFen.Sql.SqlBuilder.CreateBuilder((string)dialect).Build((EvdeFen.Sql.SqlStatement)selectinto.GetSelectStatement()));
                }
            }
            // This runs after the replacement, so the base preparation works on the inner SELECT.
            base.InitializeStatement();
        }
		
		protected internal override void  OnBeginPrepare()
		{
			base.OnBeginPrepare();
			// With AllowReuse set, the context must grant ProviderCapabilities.q or preparation
			// fails.
			if (AllowReuse && !Context.IsPermitted(ProviderCapabilities.q))
			{
                throw MessageFormatter.n("SelectIntoStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "SELECT INTO" });
			}
		}
		
		
		protected internal override EvdeFen.Sql.IResultSet OpenResultSet()
		{
			EvdeFen.Sql.IResultSet source = base.OpenResultSet();
			// Without a scheme, the select result is returned unchanged.
			if (StringUtil.IsEmpty(this.scheme))
			{
                return source;
			}
			try
			{
                // The CREATE TABLE runs and its result is closed before the INSERT is prepared, so
                // the target exists when rows arrive. Statement now holds the CREATE statement on
                // the export access.
                EvdeFen.Sql.IDataAccess nextDS = CreateExportAccess(this.scheme, this.connectionString);
                nextDS.Connect();
				EvdeFen.Sql.ColumnInfo[] metadata = source.GetMetadata();
				EvdeFen.Sql.SqlParser createParser = EvdeFen.Sql.SqlParser.Parse(builderPlate(this.targetTable, metadata));
                this.Statement = nextDS.CreateStatement(new EvdeFen.Sql.SQLQuery(createParser, 1, (string)null, (string)null));
                EvdeFen.Sql.IResultSet created = nextDS.ExecuteQuery(this.Statement, null, 0);
				created.Close();
                EvdeFen.Sql.SqlParser bstmt = 
EvdeFen.Sql.SqlParser.Parse(insBuilder(this.targetTable, metadata));
                EvdeFen.Sql.SQLQuery query = new SQLQuery(bstmt, 1, (string)null, (string)null);
                
				EvdeFen.Sql.IDataStatement stat = nextDS.CreateStatement(query);
                nextDS.PrepareQuery(stat);
				EvdeFen.Sql.QueryParameterCollection parameters = insPara(metadata);
				int affected = 0;
				// Values are copied by position. This lines up because insBuilder and insPara list
				// the columns in the same metadata order as the source row. Each execution adds
				// its affected row count.
				while (source.Next())
				{
					for (int i = 0; i < parameters.Size(); i++)
					{
                        parameters.Get(i).SetValue(source.GetValue(i));
					}
                    EvdeFen.Sql.IResultSet inserted = nextDS.ExecuteQuery(stat, parameters, 0);
					affected += inserted.GetRowsAffected();
					inserted.Close();
				}
                nextDS.Disconnect();
				// The caller gets only the total inserted row count, not the source rows.
				EvdeFen.Sql.IResultSet result = new ResultSetBuilder(Context, null).T(affected).k();
				return result;
			}
			finally
			{
				// The source is closed whether the export succeeds or throws.
				source.Close();
			}
		}


        /// <summary>
        /// Builds CREATE TABLE text for the target with one column per metadata entry. Each column
        /// is named by its alias, with size and scale written as text, the type from SqlType and
        /// the key flag.
        /// </summary>
        private static System.String builderPlate(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo[] metadata)
        {
            EvdeFen.Sql.SqlBuilder qBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            qBuilder.SetCreateStatement(new EvdeFen.Sql.SqlCreateTableStatement((EvdeFen.Sql.Dialect)null));
            qBuilder.SetTable(table);
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> columnsHere = 
new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();
            for (int i = 0; i < metadata.Length; i++)
            {
                EvdeFen.Sql.ColumnInfo column = metadata[i];
                EvdeFen.Sql.SqlColumnDefinition def = new 
EvdeFen.Sql.SqlColumnDefinition();
                def.ColumnName = column.GetColumnAlias();
                def.ColumnSize = column.GetColumnSize() + "";
                def.Scale = column.GetScale() + "";
                def.DataType = SqlType(column.GetDataType());
                def.IsKey = column.GetIsKey();
                columnsHere.Add(def);
            }
            qBuilder.SetCreateColumns(columnsHere);
            return qBuilder.Build();
        }

        /// <summary>
        /// Maps a numeric data type code to a SQL type name, and codes without a case also give
        /// VARCHAR. For example, 11 gives INT and 99 gives VARCHAR.
        /// </summary>
        private static System.String SqlType(int type)
        {
            System.String ret;
            switch (type)
            {

                case 1: 
					ret = "BINARY";
					break;
				
				case 3: 
					ret = "BIT";
					break;
				
				case 7: 
					ret = "DECIMAL";
					break;
				
				case 8: 
					ret = "DOUBLE";
					break;
				
				case 15:
					ret = "FLOAT";
					break;
				
				case 11: 
					ret = "INT";
					break;
				
				case 12: 
					ret = "BIGINT";
					break;
				
				case 10: 
					ret = "SMALLINT";
					break;
				
				case 5: 
					ret = "DATE";
					break;
				
				case 17: 
					ret = "TIME";
					break;
				
				case 6: 
					ret = "TIMESTAMP";
					break;
				
				case 16: 
					ret = "VARCHAR";
					break;
				
				default:
                    ret = "VARCHAR";
                    break;
            }
            return ret;
        }
		
		/// <summary>
		/// Builds an INSERT with one "?" placeholder per column, named by alias. The same
		/// collection serves as both the column list and the values.
		/// </summary>
		private static System.String insBuilder(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo[] metadata)
		{
			EvdeFen.Sql.SqlBuilder insertBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
			insertBuilder.SetStatement(new EvdeFen.Sql.SqlInsertStatement((EvdeFen.Sql.Dialect)null));
			insertBuilder.SetTable(table);
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> ve = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			for (int i = 0; i < metadata.Length; i++)
			{
				EvdeFen.Sql.ColumnInfo column = metadata[i];
				ve.Add(new EvdeFen.Sql.SqlGeneralColumn(column.GetColumnAlias(), new EvdeFen.Sql.SqlValueExpression("?")));
			}
			insertBuilder.SetColumns(ve);
			insertBuilder.SetValues(ve);
			return insertBuilder.Build();
		}

        /// <summary>
        /// Creates one parameter per column, named by alias and typed by the column's data type.
        /// Each starts with a null value that OpenResultSet overwrites for every row.
        /// </summary>
        private static EvdeFen.Sql.QueryParameterCollection insPara(EvdeFen.Sql.ColumnInfo[] metadata)
		{
			EvdeFen.Sql.QueryParameterCollection result = new EvdeFen.Sql.QueryParameterCollection();
			for (int i = 0; i < metadata.Length; i++)
			{
				EvdeFen.Sql.ColumnInfo column = metadata[i];
				result.Add(new EvdeFen.Sql.QueryParameter(column.GetColumnAlias(), column.GetDataType(), null));
			}
			return result;
		}

        /// <summary>
        /// Builds a connection setting for the export provider and stores conn under "_connection".
        /// It copies each entry that LicenseTokenReader reads from conn as a property, stopping at
        /// the first null entry or exception. Only a databaseUrl that NameEquality.c matches with
        /// "csv" yields an access, a TextFileDataAccess. Any other value raises ResolverException.
        /// </summary>
        private static EvdeFen.Sql.IDataAccess CreateExportAccess(string databaseUrl, string conn)
        {
            EvdeFen.Sql.IDataAccess ret;
            System.String provider = "Data Export Provider";
            MongoDbConnection2 setting = new ConnectionPool(provider);
            setting.SetConnectionProperty("_connection", conn);
            LicenseTokenReader reader = new LicenseTokenReader(conn);
            do
            {
                LicenseToken nventry;
                try
                {
                    nventry = reader.B();
                    if (nventry == null)
                    {
                        break;
                    }
                    setting.SetConnectionProperty(nventry.n, nventry.j);
                }
                catch (System.Exception)
                {
                    break;
                }
            }
            while (true);
			
            if (NameEquality.c(databaseUrl, "csv"))
            {
                ret = new TextFileDataAccess(setting, null);
            }
            else
            {
                throw new ResolverException("", MessageFormatter.v("Invalid database URL: '{0}'", new object[]{databaseUrl}));
            }
            return ret;
        }

        private static System.String[] SplitUrl(System.String urL)
        {
            if (urL != null)
            {
                System.String uRL = urL.ToLower();
                int idx = uRL.IndexOf("://");
                if (idx > - 1)
                {
                    return new System.String[] { NameEquality.p(urL, 0, idx), NameEquality.p(urL, idx + 3, urL.Length) };
                }
            }
            return null;
        }
	}
}
