using System;
using System.Text;

namespace SqlFunctions
{
  // Summary:
  //   The abstract parent class of dynamic schema implementation classes.
	internal abstract class SchemaQueryBase : IStringTransform
  {
    //
    // Summary:
    //   An owning CDataConnection instance.
    protected internal DataConnection Provider;

    /// <summary>
    /// Order matters. RewriteQuery checks these in sequence, and "SELECT * FROM ASYS_TABLES" is a
    /// prefix of "SELECT * FROM ASYS_TABLECOLUMNS", so a prefix-style match on the shorter text can
    /// fire inside the longer one.
    /// </summary>
    private static string[] SchemaQueries = new string[]{
      "SELECT * FROM ASYS_TABLES",
      "SELECT * FROM ASYS_VIEWS",
      "SELECT * FROM ASYS_TABLECOLUMNS",
      "SELECT * FROM ASYS_VIEWCOLUMNS",
      "SELECT * FROM ASYS_PROCEDURES",
      "SELECT * FROM ASYS_FUNCTIONS",
      "SELECT * FROM ASYS_PROCEDUREPARAMETERS",
      "SELECT * FROM ASYS_FUNCTIONPARAMETERS",
      "SELECT * FROM ASYS_CONSTRAINTS",
      "SELECT * FROM ASYS_CHECKCONSTRAINTS",
      "SELECT * FROM ASYS_CONSTRAINTCOLUMNS",
      "SELECT * FROM ASYS_FOREIGNKEYCONSTRAINTS",
      "SELECT * FROM ASYS_FOREIGNKEYS",
      "SELECT * FROM ASYS_VIEWCONSTRAINTS",
      "SELECT * FROM ASYS_VIEWCONSTRAINTCOLUMNS",
      "SELECT * FROM ASYS_VIEWFOREIGNKEYS"};

    // Summary:
    //   Initialize a new instance of SchemaQueryBase.
    //
    // Parameters:
    //   connection:
    //     A CDataConnection that use dynamic schema.
    public SchemaQueryBase(DataConnection connection)
    {
        this.Provider = connection;
    }

    // Summary:
    //   Replaces each schema query in the statement by its mapping query.
    //
    // Parameters:
    //   sql:
    //     SQL statement.
    //
    // Return value:
    //   rewritten sql statement
    public string RewriteQuery(string sql)
    {
      // Each known query is checked against the current sql, which may already hold the text
      // substituted for an earlier entry.
      for (int i = 0; i < SchemaQueryBase.SchemaQueries.Length; i++)
	    {
		  if (StringUtil.oL(sql, SchemaQueries[i], true))
		  {
		    // ResolveQuery receives only the matched query text, not the whole statement, so the
		    // mapping cannot depend on surrounding clauses.
		    string mapped = this.ResolveQuery(SchemaQueries[i]);
		    sql = StringUtil.os(sql, SchemaQueries[i], mapped);
		  }
	    }
      return sql;
    }

    //
    // Summary:
    //   Returns mapping query.
    //
    // Parameters:
    //   sql:
    //     SQL statement.
    //
    // Return value:
    //   mapping query
    protected internal abstract string ResolveQuery(string sql);

    //
    // Summary:
    //   Converts a string array to a comma separated list of strings. Each string in the list is
    //   enclosed by single quotes.
    //
    // Parameters:
    //   values:
    //     A string array.
    //
    // Return value:
    //   A comma separated string of strings.
	protected internal static string JoinQuoted(string[] values)
	{
      // A null or empty array yields null rather than an empty string. Callers test the result
      // with StringUtil.Xh and skip the WHERE clause in that case.
      if (values == null || values.Length == 0)
      {
        return null;
      }
      StringBuilder stringBuilder = new StringBuilder();
      for (int i = 0; i < values.Length; i++)
      {
		if (stringBuilder.Length > 0)
        {
          stringBuilder.Append(", ");
        }
        // Embedded single quotes are doubled so each value stays a single SQL literal, e.g.
        // O'Brien becomes 'O''Brien'. A null element appends nothing and produces ''.
        stringBuilder.Append("'").Append(values[i] == null ? null : values[i].Replace("'", "''")).Append("'");
      }
      return stringBuilder.ToString();
  }

   }
}
