/*
 * Builds one parameterized SQL statement for a table from Before values, which become WHERE
 * conditions, and After values, which become the new or inserted values. BuildStatement picks
 * delete, update, insert, upsert or a #Temp-table insert. Each value is added to Parameters as _n
 * with a @_n placeholder, where n is the list's count at that moment. Nothing here clears
 * Parameters, so a second build on the same builder continues the numbering and appends more
 * entries.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class StatementBuilder
    {
        public string TableName = "";

        /// <summary>
        /// Key values: the WHERE conditions for update and delete, and the values copied to #Temp
        /// for a delete step.
        /// </summary>
        public ItemList<ColumnValue> Before = new ItemList<ColumnValue>();

        /// <summary>
        /// New values; an empty list marks the step as a delete.
        /// </summary>
        public ItemList<ColumnValue> After = new ItemList<ColumnValue>();

        public ItemList<ColumnValue> Parameters = new ItemList<ColumnValue>();

        /// <summary>
        /// Makes BuildStatement emit UPSERT from After values even when Before values exist; those
        /// Before values are then not used.
        /// </summary>
        public bool IsUpsert = false;

        /// <summary>
        /// With toTemp, the step's values go to TableName#Temp: Before values for a delete, After
        /// values otherwise. Without toTemp, an empty After gives DELETE, Before values without
        /// IsUpsert give UPDATE, and the rest gives INSERT or UPSERT. Example: Before {id=1}, an
        /// empty After and toTemp false give a DELETE filtered on id.
        /// </summary>
        public string BuildStatement(bool toTemp)
        {
            string statement;
            bool hasColumns = After.CountItems() != 0 || Before.CountItems() != 0;
            if (!hasColumns)
            {
                throw new Exception("Unable to execute command: either 'after' or 'before' must be present.");
            }
            bool isDelete = this.After.CountItems() == 0;
            if (isDelete)
            {
                if (toTemp)
                {
                    statement = this.BuildTempInsert(false);
                }
                else
                {
                    statement = this.BuildDelete();
                }
            }
            else
            {
                if (toTemp)
                {
                    statement = this.BuildTempInsert(true);
                }
                else
                {
                    bool isUpdate = !this.IsUpsert && Before.CountItems() != 0;
                    if (isUpdate)
                    {
                        statement = this.BuildUpdate();
                    }
                    else
                    {
                        statement = this.BuildInsert();
                    }
                }
            }
            return statement;
        }

        /// <summary>
        /// The WHERE clause is built first, so key parameters take the lowest numbers. An After
        /// column is left out of SET when a Before column with the same name has an equal raw
        /// value, compared before Unquote. Example: Before {id=1}, After {id=1, name=x}: id becomes
        /// _0 in the WHERE clause, the unchanged id is skipped, and name becomes _1.
        /// </summary>
        private string BuildUpdate()
        {
            string whereClause = this.BuildWhereClause();
            TextBuilder setClause = new TextBuilder();
            SourceEnumerator<ColumnValue> afterEnumerator = After.GetTypedEnumerator();
            string firstName = null;
            try
            {
                while (afterEnumerator.MoveNext())
                {
                    ColumnValue column = afterEnumerator.Current;
                    string value = column.Value;
                    if (firstName == null)
                    {
                        firstName = column.Name;
                    }
                    bool unchanged = false;
                    SourceEnumerator<ColumnValue> beforeEnumerator = Before.GetTypedEnumerator();
                    try
                    {
                        while (beforeEnumerator.MoveNext())
                        {
                            ColumnValue beforeColumn = beforeEnumerator.Current;
                            // Names are compared with string.Equals, which is case-sensitive, and
                            // the search stops at the first Before entry with the same name.
                            bool sameColumn = beforeColumn.Name.Equals(column.Name);
                            if (sameColumn)
                            {
                                string beforeValue = beforeColumn.Value;
                                bool sameValue = beforeValue.Equals(value);
                                if (sameValue)
                                {
                                    unchanged = true;
                                }
                                break;
                            }
                        }
                    }
                    finally
                    {
                        bool hasBeforeEnumerator = beforeEnumerator != null;
                        if (hasBeforeEnumerator)
                        {
                            ((IDisposable)beforeEnumerator).Dispose();
                        }
                    }
                    if (!unchanged)
                    {
                        bool hasPrevious = setClause.B() > 0;
                        if (hasPrevious)
                        {
                            setClause.uS(",");
                        }
                        int index = Parameters.CountItems();
                        setClause.uS("[").uS(StatementBuilder.EscapeIdentifier(StatementBuilder.Unquote(column.Name))).uS("]").uS("=").uS("@_").uS(index);
                        Parameters.Add(new ColumnValue("_" + index, StatementBuilder.Unquote(column.Value)));
                    }
                }
            }
            finally
            {
                bool hasAfterEnumerator = afterEnumerator != null;
                if (hasAfterEnumerator)
                {
                    ((IDisposable)afterEnumerator).Dispose();
                }
            }
            // When no value differs, the first After column is assigned to itself so the SET
            // clause is never empty.
            if (setClause.B() == 0 && firstName != null)
            {
                string firstColumn = StatementBuilder.EscapeIdentifier(StatementBuilder.Unquote(firstName));
                setClause.uS("[").uS(firstColumn).uS("]").uS("=").uS("[").uS(firstColumn).uS("]");
            }
            TextBuilder sql = new TextBuilder();
            sql.uS("UPDATE ").uS("[").uS(StatementBuilder.EscapeIdentifier(this.TableName)).uS("]").uS(" SET ").uS(setClause.ToString()).uS(" WHERE ").uS(whereClause);
            return sql.ToString();
        }

        /// <summary>
        /// Each After value becomes a column and a placeholder in the same order; Before values are
        /// not used, even for an upsert.
        /// </summary>
        private string BuildInsert()
        {
            TextBuilder columns = new TextBuilder();
            TextBuilder values = new TextBuilder();
            SourceEnumerator<ColumnValue> enumerator = After.GetTypedEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    ColumnValue column = enumerator.Current;
                    bool hasPrevious = columns.B() > 0;
                    if (hasPrevious)
                    {
                        columns.uS(",");
                        values.uS(",");
                    }
                    int index = Parameters.CountItems();
                    columns.uS("[").uS(StatementBuilder.EscapeIdentifier(StatementBuilder.Unquote(column.Name))).uS("]");
                    values.uS("@_").uS(index);
                    Parameters.Add(new ColumnValue("_" + index, StatementBuilder.Unquote(column.Value)));
                }
            }
            finally
            {
                bool hasEnumerator = enumerator != null;
                if (hasEnumerator)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            TextBuilder sql = new TextBuilder();
            // The table name is escaped but not unquoted, unlike the column names.
            sql.uS(this.IsUpsert ? "UPSERT" : "INSERT").uS(" INTO [").uS(StatementBuilder.EscapeIdentifier(this.TableName)).uS("] ").uS("(").uS(columns.ToString()).uS(") ").uS("VALUES(").uS(values.ToString()).uS(")");
            return sql.ToString();
        }

        /// <summary>
        /// Applied to column names and values alike. Only a string longer than two characters that
        /// starts and ends with a double quote is passed to StringSlicer.g with 1 and Length - 1. A
        /// bare "" of length 2 is returned unchanged, and a null name throws NullReferenceException
        /// at Length.
        /// </summary>
        protected internal static string Unquote(string name)
        {
            string result;
            bool isQuoted = name.Length > 2 && name.StartsWith("\"") && name.EndsWith("\"");
            if (isQuoted)
            {
                result = StringSlicer.g(name, 1, name.Length - 1);
            }
            else
            {
                result = name;
            }
            return result;
        }

        /// <summary>
        /// Doubles each ] so the name can sit inside [ ] brackets; for example, a]b becomes a]]b.
        /// Null is returned as null.
        /// </summary>
        internal static string EscapeIdentifier(string name)
        {
            return name == null ? name : name.Replace("]", "]]");
        }

        /// <summary>
        /// Targets the companion table TableName#Temp, with the #Temp suffix inside the brackets;
        /// useAfter picks After values, otherwise Before values.
        /// </summary>
        private string BuildTempInsert(bool useAfter)
        {
            TextBuilder columns = new TextBuilder();
            TextBuilder sql = new TextBuilder();
            TextBuilder values = new TextBuilder();
            ItemList<ColumnValue> source = useAfter ? this.After : this.Before;
            SourceEnumerator<ColumnValue> enumerator = source.GetTypedEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    ColumnValue column = enumerator.Current;
                    bool hasPrevious = columns.B() > 0;
                    if (hasPrevious)
                    {
                        columns.uS(",");
                        values.uS(",");
                    }
                    columns.uS("[").uS(StatementBuilder.EscapeIdentifier(StatementBuilder.Unquote(column.Name))).uS("]");
                    int index = Parameters.CountItems();
                    values.uS("@_").uS(index);
                    Parameters.Add(new ColumnValue("_" + index, StatementBuilder.Unquote(column.Value)));
                }
            }
            finally
            {
                bool hasEnumerator = enumerator != null;
                if (hasEnumerator)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            sql.uS("INSERT INTO [").uS(StatementBuilder.EscapeIdentifier(this.TableName)).uS("#Temp").uS("] ").uS("(").uS(columns.ToString()).uS(") ").uS("VALUES(").uS(values.ToString()).uS(")");
            return sql.ToString();
        }

        /// <summary>
        /// BuildStatement reaches this only with an empty After list and a non-empty Before list,
        /// so the WHERE clause always has at least one condition.
        /// </summary>
        private string BuildDelete()
        {
            string whereClause = this.BuildWhereClause();
            TextBuilder sql = new TextBuilder();
            sql.uS("DELETE FROM [").uS(StatementBuilder.EscapeIdentifier(this.TableName)).uS("] ").uS("WHERE ").uS(whereClause);
            return sql.ToString();
        }

        private string BuildWhereClause()
        {
            TextBuilder whereClause = new TextBuilder();
            SourceEnumerator<ColumnValue> enumerator = Before.GetTypedEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    ColumnValue column = enumerator.Current;
                    bool hasPrevious = whereClause.B() > 0;
                    if (hasPrevious)
                    {
                        whereClause.uS(" AND ");
                    }
                    int index = Parameters.CountItems();
                    whereClause.uS("[").uS(StatementBuilder.EscapeIdentifier(StatementBuilder.Unquote(column.Name))).uS("]").uS("=").uS("@_").uS(index);
                    Parameters.Add(new ColumnValue("_" + index, StatementBuilder.Unquote(column.Value)));
                }
            }
            finally
            {
                bool hasEnumerator = enumerator != null;
                if (hasEnumerator)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            return whereClause.ToString();
        }
    }
}
