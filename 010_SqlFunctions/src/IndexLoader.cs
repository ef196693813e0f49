/*
 * Produces primary-key index rows for one table. Apply takes the connection and the catalog,
 * schema and table names from the script context, asks the connection for that table's column
 * infos, and pushes one result for each key column. Each result names the index after the
 * upper-cased table name with a _PRIMARYKEY suffix, so a composite key yields several results
 * sharing one index name. Any failure inside the try is rethrown as a LogException in the "Core"
 * category, with the original exception as the inner exception. GetText contributes no text and
 * returns null.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
    internal class IndexLoader : ITextSource
    {
        private IScriptContext context;
        private DataConnection connection;

        public string GetText()
        {
            string retval = null;
            return retval;
        }

        /// <summary>
        /// 스키마의 기본키 
        /// </summary>
        /// <param name="reqMap"></param>
        public void Apply(IScriptContext reqMap)
        {
            context = reqMap;
            // The context must hold a DataConnection under "connection"; this cast sits outside
            // the try, so a failure here is not wrapped in LogException.
            connection = (DataConnection) reqMap.GetContextObject("connection");
            IDataStatement stmt = null;
            IResultSet resultSet = null;

            string catalogName = context.GetItemText("catalogName");
            string schemaName = context.GetItemText("schemaName");
            string tableName = context.GetItemText("tableName");

            try
            {
                ValidationOptions args = new ValidationOptions ();
                ColumnInfo[] cols = connection.QueryColumnInfos (catalogName, schemaName, tableName, args);

                for (int i = 0; i < cols.Length; i++)
                {
                    ColumnInfo cs = cols[i];
                    if (cs.GetIsKey()) {
                        // For a table named orders, the index name is ORDERS_PRIMARYKEY.
                        context.SetItemValue("IndexName", cs.GetTableName().ToUpper() + "_PRIMARYKEY");
                        context.SetItemValue("ColumnName", cs.GetColumnName());
                        context.SetItemValue("BaseCatalogName", cs.GetCatalogName());
                        context.SetItemValue("BaseSchemaName", cs.GetSchemaName());
                        context.SetItemValue("TableName", cs.GetTableName());

                        context.SetItemValue("IsKey", "true");
                        context.SetItemValue("IsUnique", "true");
                        // IndexType is written as the string "3", and every item is set before
                        // PushResult is called for the row.
                        context.SetItemValue("IndexType", 3 + "");
                        context.PushResult();
                    }
                }
            }
            catch (Exception e)
            {
                throw new LogException("Core", StringUtil.qD(e), e);
            }
            finally
            {
                if (resultSet != null)
                {
                    try
                    {
                        resultSet.Close();
                    }
                    catch (Exception)
                    {
                    }
                }

                if (stmt != null)
                {
                    try
                    {
                        stmt.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
