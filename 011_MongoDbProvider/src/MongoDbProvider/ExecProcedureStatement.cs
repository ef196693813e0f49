/*
 * Runs an EXEC statement against a stored procedure, taking the procedure name and argument list
 * from the parser's EXEC node. Before execution it rebuilds the parameter collection from the EXEC
 * argument list. Placeholder arguments are matched to already supplied parameters by name or by
 * 1-based position, and literal arguments are evaluated into new parameters. The rebuilt
 * collection replaces Parameters, so only arguments named in the EXEC remain.
 */
using System;
using EvdeFen.Sql;

namespace MongoDbProvider
{
  internal sealed class ExecProcedureStatement : StoredProcedureStatement
  {
    public ExecProcedureStatement()
    {
    }

    protected internal override SqlTable GetProcedureTable()
    {
      SqlTable tableMe = Parser.GetExec().GetTable();
      return tableMe;
    }

    protected internal override void InitializeStatement()
    {
      // Dates are formatted before the base class runs its optional procedure existence check.
      FormatDates();
      base.InitializeStatement();
    }

    protected internal override void BindParameters()
    {
      ProcedureParameterCollection paramInfo = null;
      QueryParameterCollection queryParams = new QueryParameterCollection();

      SqlCollectionEnum<SqlColumn> etColumns = Parser.GetExec().GetColumns().GetEnumerator();
      try
      {
        while (etColumns.MoveNext())
        {
          SqlColumn column = etColumns.Current;
          String sName = column.GetColumnName();

          if (StringUtil.IsEmpty(sName))
            sName = ((SqlGeneralColumn)column).GetValueParameterName();

          // The procedure's parameter list is read on the first argument, whatever its kind, so
          // any EXEC with arguments needs that metadata to be readable.
          if (paramInfo == null)
            paramInfo = GetContext();

          QueryParameter parameter = null;
          if (column.IsValueParameter())
          {
            String[] name = new String[1]; //ref
            // Binding fails unless one of the two lookups finds a supplied parameter and yields a
            // non-empty name; the argument's own column name is tried before its placeholder name.
            if (!((columnP(column, name) || introduceParam(column, paramInfo, name)) && !StringUtil.IsEmpty(name[0])))
              throw MessageFormatter.Create("CommandException", "Unable to bind the parameter: {0}.", new object[] { sName });

            String pName = name[0];
            QueryParameter pValue = DataTypeMapper.GetParameter(Parameters, pName);
            // The new parameter keeps the EXEC argument name but copies type, direction and value
            // from the matched supplied parameter.
            parameter = new QueryParameter(sName, pValue.GetDataType(), pValue.GetDirection(), pValue.GetOriginalValue());
          }
          else
          {
            SqlValue value = column.GetValueExpr() == null ? null : column.GetValueExpr().Evaluate();

            // A missing expression and an SQL NULL value both become a null value.
            Object obj = value == null || value.GetValueType() == SqlValueType.NULL ? null : value.GetOriginalValue();

            if (sName != null && sName.StartsWith("@"))
            {
              sName = sName.Substring(1);
            }

            parameter = new QueryParameter(sName, obj);
          }
          // No default is given, so an unset option leaves the parameter's datetime format null.
          parameter.SetDatetimeFormat(Context.GetStringOptionOrDefault(DbOptions.SourceDatetimeStringFormat, null));
          queryParams.Add(parameter);
        }
      }
      finally
      {
        // The enumerator is disposed even when binding throws.
        if (etColumns is IDisposable)
          ((IDisposable)etColumns).Dispose();
      }
      Parameters = queryParams;
    }

    /// <summary>
    /// Reports a match only when the argument's own name, without a leading @, names a supplied
    /// parameter; pNameRef is left unchanged otherwise.
    /// </summary>
    private bool columnP(SqlColumn column, String[] pNameRef)
    {
      String pName = column.GetColumnName();
      if (StringUtil.IsEmpty(pName))
        return false;
      if (pName.StartsWith("@"))
        pName = pName.Substring(1);

      QueryParameter p = DataTypeMapper.GetParameter(Parameters, pName);

      if (p == null)
        return false;

      pNameRef[0] = pName;
      return p != null;
    }

    private bool introduceParam(SqlColumn column, ProcedureParameterCollection paramInfo, String[] pNameRef)
    {
      bool b = true;
      String pName = ((SqlGeneralColumn)column).GetValueParameterName();
      if (pName.StartsWith("@"))
        pName = pName.Substring(1);

      QueryParameter p = DataTypeMapper.GetParameter(Parameters, pName);

      if (p == null)
      {
        int index = -1;
        // Example: placeholder @2 with no parameter named 2 is mapped to the second entry of the
        // procedure's parameter list, and that name is looked up instead; a name such as 2a fails
        // to parse, keeps index -1 and is not mapped.
        if (pName.Length > 0 && pName[0] >= '1' && pName[0] <= '9')
        {
          try
          {
            index = Int32.Parse(pName);
          }
          catch (Exception)
          {
          }

          if (index != -1 && index - 1 < paramInfo.Size())
          {
            pName = paramInfo.GetParameterNameAt(index - 1);
          }
        }

        p = DataTypeMapper.GetParameter(Parameters, pName);
        if (p == null)
          b = false;
      }

      if (b)
        pNameRef[0] = pName;

      return b;
    }
  }
}
