/*
 * Batches consecutive StatementBuilder steps of a SyncBlock into groups that share one operation
 * and one table. Group walks the steps in order and opens a new group whenever CanAdd rejects a
 * step. Add records each step's #Temp insert text, its parameter list and the union of its column
 * names. BuildMergeSql then combines the merged columns and the operation into one statement that
 * selects those columns from TableName#Temp.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
    internal class MergeGroup
    {
        /// <summary>
        /// Stays 0 until the first Add; after that it holds one of the four Operation codes, and
        /// each Add overwrites it.
        /// </summary>
        private int operation = 0;

        public string TableName = "";

        /// <summary>
        /// Holds one #Temp insert statement per added step, in step order; the step's parameter
        /// list sits at the same index in ParameterSets.
        /// </summary>
        public ItemList<string> Statements = new ItemList<string>();

        public ItemList<ItemList<ColumnValue>> ParameterSets = new ItemList<ItemList<ColumnValue>>();

        /// <summary>
        /// Both column lists hold lower-cased, de-duplicated names in first-seen order across all
        /// steps, taken from Before and After values respectively.
        /// </summary>
        public ItemList<string> BeforeColumns = new ItemList<string>();

        public ItemList<string> AfterColumns = new ItemList<string>();

        private static int OperationInsert = 1;

        private static int OperationUpdate = 2;

        private static int OperationUpsert = 3;

        private static int OperationDelete = 4;

        /// <summary>
        /// Uses AfterColumns, or BeforeColumns when no After column was merged, as in a delete
        /// group. Each name goes through Unquote and EscapeIdentifier and is bracketed, with a
        /// comma passed whenever columns.B() is above zero. The operation then picks the literal
        /// pieces: DELETE with WHERE EXISTS SELECT, INSERT or UPSERT INTO, or UPDATE. Each is
        /// followed by the column list and FROM TableName#Temp, and TableName is passed as stored,
        /// without brackets.
        /// </summary>
        public string BuildMergeSql()
        {
            TextBuilder sql = new TextBuilder();
            ItemList<string> source = (this.AfterColumns.CountItems() == 0) ? this.BeforeColumns : this.AfterColumns;
            TextBuilder columns = new TextBuilder();
            SourceEnumerator<string> enumerator = source.GetTypedEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    string column = enumerator.Current;
                    bool hasPrevious = columns.B() > 0;
                    if (hasPrevious)
                    {
                        columns.uS(",");
                    }
                    columns.uS("[").uS(StatementBuilder.EscapeIdentifier(StatementBuilder.Unquote(column))).uS("]");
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
            bool isDelete = this.operation == MergeGroup.OperationDelete;
            string result;
            if (isDelete)
            {
                sql.uS("DELETE FROM ").uS(this.TableName).uS(" WHERE EXISTS SELECT ");
                sql.uS(columns.ToString()).uS(" FROM ").uS(this.TableName).uS("#Temp");
                result = sql.ToString();
            }
            else
            {
                bool isInsert = this.operation == MergeGroup.OperationInsert || this.operation == MergeGroup.OperationUpsert;
                if (isInsert)
                {
                    sql.uS((this.operation == MergeGroup.OperationUpsert) ? "UPSERT" : "INSERT").uS(" INTO ").uS(this.TableName).uS(" (").uS(columns.ToString()).uS(" ) SELECT ");
                    sql.uS(columns.ToString()).uS(" FROM ").uS(this.TableName).uS("#Temp");
                    result = sql.ToString();
                }
                else
                {
                    sql.uS("UPDATE ");
                    sql.uS(this.TableName).uS(" (").uS(columns.ToString()).uS(" ) SELECT ");
                    sql.uS(columns.ToString()).uS(" FROM ").uS(this.TableName).uS("#Temp");
                    result = sql.ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// Opens a new group for the first step and whenever CanAdd rejects a step, so only
        /// neighbouring steps merge; an insert on A, then an update on A, then an insert on A gives
        /// three groups.
        /// </summary>
        public static ItemList<MergeGroup> Group(SyncBlock block)
        {
            ItemList<MergeGroup> groups = new ItemList<MergeGroup>();
            MergeGroup group = null;
            for (int i = 0; i < block.GetCount(); i++)
            {
                StatementBuilder step = block.GetItemAt(i);
                // The first step skips CanAdd, so if it is empty it is rejected by the check
                // inside StatementBuilder.BuildStatement during Add.
                bool fits = group != null && group.CanAdd(step);
                if (!fits)
                {
                    group = new MergeGroup();
                    groups.Add(group);
                }
                group.Add(step);
            }
            return groups;
        }

        /// <summary>
        /// Throws when the step has neither Before nor After values. Otherwise it accepts the step
        /// only if the group has no operation yet, or if it has the same operation and a table name
        /// equal under Utilities.EqualsIgnoreCase.
        /// </summary>
        private bool CanAdd(StatementBuilder step)
        {
            bool hasColumns = step.After.CountItems() != 0 || step.Before.CountItems() != 0;
            if (!hasColumns)
            {
                throw new Exception("Unable to execute the command. Either 'after' or 'before' element must be presented.");
            }
            int stepOperation = this.GetOperation(step);
            bool otherOperation = this.operation != 0 && this.operation != stepOperation;
            bool result;
            if (otherOperation)
            {
                result = false;
            }
            else
            {
                bool otherTable = this.operation == stepOperation && !Utilities.EqualsIgnoreCase(this.TableName, step.TableName);
                if (otherTable)
                {
                    result = false;
                }
                else
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Names pass through Utilities.ToLowerInvariant before the Contains check, so Id and ID
        /// from different steps become the same string.
        /// </summary>
        private void Add(StatementBuilder step)
        {
            this.operation = this.GetOperation(step);
            this.TableName = step.TableName;
            for (int i = 0; i < step.Before.CountItems(); i++)
            {
                string item = Utilities.ToLowerInvariant(step.Before.GetItem(i).Name);
                bool isNew = !this.BeforeColumns.Contains(item);
                if (isNew)
                {
                    this.BeforeColumns.Add(item);
                }
            }
            for (int j = 0; j < step.After.CountItems(); j++)
            {
                string item2 = Utilities.ToLowerInvariant(step.After.GetItem(j).Name);
                bool isNew2 = !this.AfterColumns.Contains(item2);
                if (isNew2)
                {
                    this.AfterColumns.Add(item2);
                }
            }
            // BuildStatement(true) runs before step.Parameters is stored, because building the
            // #Temp insert appends this step's parameters to that list.
            this.Statements.Add(step.BuildStatement(true));
            this.ParameterSets.Add(step.Parameters);
        }

        /// <summary>
        /// No After values means delete; otherwise IsUpsert means upsert, then no Before values
        /// means insert, and anything else is update. Example: Before {id}, After {id, name} and
        /// IsUpsert false give update (2).
        /// </summary>
        private int GetOperation(StatementBuilder step)
        {
            int result;
            if (step.After.CountItems() == 0)
            {
                result = MergeGroup.OperationDelete;
            }
            else
            {
                if (step.IsUpsert)
                {
                    result = MergeGroup.OperationUpsert;
                }
                else
                {
                    if (step.Before.CountItems() == 0)
                    {
                        result = MergeGroup.OperationInsert;
                    }
                    else
                    {
                        result = MergeGroup.OperationUpdate;
                    }
                }
            }
            return result;
        }
    }
}
