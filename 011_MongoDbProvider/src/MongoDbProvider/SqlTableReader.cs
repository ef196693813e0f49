/*
 * Builds the table list for a collection's schema. It makes one entry for each stored table name,
 * plus one entry for each nested array of documents found by walking every document of each table.
 * GetTables reads the names when none are held, then walks each table through CollectChildModels
 * and the recursive CollectChildModel. The walk collects the joined child names in a dictionary.
 * Child tables get the InternalColumns list instead of the collection's column names. nameBuilder
 * is one buffer shared by all calls and cleared at each array node.
 */
using System;

namespace MongoDbProvider
{
    internal sealed class SqlTableReader : CollectionSchemaReader
    {
        /// <summary>
        /// [KO] 관계형 DataModel 테이블의 특수 컬럼입니다.
        /// [EN] The special columns of relational data model tables.
        /// </summary>
        private static ItemList<string> InternalColumns = new ItemList<string>();
        private ItemList<string> tableNames;
        private IQueryProvider dataModelProvider;
        private TextBuffer nameBuilder = new TextBuffer();
        static SqlTableReader()
        {
            InternalColumns.Add("____INTERNAL_TYPE");          // 내부 사용
            InternalColumns.Add("____RELATIONAL_DATAMODEL_ARRAY");
        }
        /// <summary>
        /// [KO] 테이블 정보 목록을 반환합니다.
        /// [EN] Returns the list of table information.
        /// </summary>
        public override EvdeFen.Sql.TableInfo[] GetTables()
        {
            // An empty list counts as unread, so ReadNames runs again on each call until it yields
            // names.
            if (tableNames == null || tableNames.MW() == 0)
            {
                tableNames = ReadNames();
            }

            System.Collections.Generic.Dictionary<string, string> effectiveTableNames =
                new System.Collections.Generic.Dictionary<string, string>();
            ItemStack<string> tnameStack = new ItemStack<string>();
            for (int i = 0; i < tableNames.MW(); i++)
            {
                string tableName = tableNames.sV(i);

                IQueryProvider rdmTbl = null;
                if (this.dataModelProvider != null)
                {
                    // 이미 로딩한 DataModel 이 있을 경우 사용합니다.
                    rdmTbl = this.dataModelProvider;
                }
                else
                {
                    // Without a loaded provider, each table name gets its own QueryExecutor3 over
                    // the collection.
                    rdmTbl = new QueryExecutor3(Context, base.CollectionName, tableName);
                }

                // A failure while walking one table is logged and the loop goes on, so that table
                // still gets its own entry but may add no child tables.
                try
                {
                    tnameStack.S(tableName);
                    CollectChildModels(effectiveTableNames, rdmTbl, tnameStack);
                }
                catch (Exception e)
                {
                    Context.Log(e.Message, 0);
                }
                finally
                {
                    // Runs in finally so the entry put on tnameStack before the walk is matched
                    // even when the walk throws, leaving the stack as it was for the next table.
                    tnameStack.T();
                }
            }

            TableRegistry tinfos = new TableRegistry();
            using (ItemEnumerator<string> names = tableNames.c())
            {
                while (names.MoveNext())
                {
                    tinfos.q(new EvdeFen.Sql.TableInfo(SchemaName, base.CollectionName, names.Current, "TABLE", null, null, false, CollectionSchemaReader.CollectionNames));
                }
            }

            // RelationalDataModel 스키마 구성 정보 추가
            foreach (string childDataModel in effectiveTableNames.Values)
            {
                // Child tables carry InternalColumns rather than the collection's column names.
                tinfos.q(new EvdeFen.Sql.TableInfo(SchemaName, base.CollectionName, childDataModel, "TABLE", null, null, false, InternalColumns));
            }

            return tinfos.g();
        }

        private void CollectChildModels(System.Collections.Generic.Dictionary<string, string> childTables, IQueryProvider rdmTbl, ItemStack<string> tnameStack)
        {
            while (rdmTbl.HasNextDocument())
            {
                ElementNode field = rdmTbl.NextDocument();
                this.CollectChildModel(field, childTables, tnameStack);
            }
        }

        private void CollectChildModel(ElementNode node, System.Collections.Generic.Dictionary<string, string> childTables, ItemStack<string> tnameStack)
        {
            if (node.Type == 4)
            {
                // Only the first element is checked. An empty array, or one starting with a
                // non-document, adds nothing, and its elements are not walked.
                if (node.GetChildCount() == 0 || node.GetChild(0).Type != 3)
                {
                    // RelationalDataModel 스키마를 다루기 위한 구조체는 BSON_Array + 하위 Document로 구성됩니다.
                    // 따라서, BSON_Array로 구성된 노드 중 하위 Document를 구성하고 있지 않은 노드는 다루지 않아도 됩니다.
                    return;
                }

                // bsonArray + bsonChild
                nameBuilder.F(0);
                // Example: with stack entries orders and detail at indexes 0 and 1 and array node
                // lines, the name becomes orders, separator, detail, separator, lines.
                for (int i = 0; i < tnameStack.Y(); i++)
                {
                    string tname = tnameStack.q(i);
                    if (nameBuilder.n() > 0)
                    {
                        nameBuilder.lz(Context.GetSettings().PeriodsSeparator);
                    }

                    nameBuilder.lz(tname);
                }

                // The separator is added only after a prefix, so an array reached with an empty
                // stack yields just its own name.
                if (nameBuilder.n() > 0)
                {
                    nameBuilder.lz(Context.GetSettings().PeriodsSeparator);
                }
                nameBuilder.lz(node.Name);

                string tableName = nameBuilder.ToString();
                // Keyed by the full name, so the same array path seen in many documents or tables
                // is listed once.
                if (! childTables.ContainsKey(tableName))
                {
                    childTables.Add(tableName, tableName);
                }
            }
            else
            {
                int len = node.GetChildCount();
                if (len == 0)
                {
                    return;
                }


                // Nodes without a name add no segment. The matching step after the loop uses the
                // same test, so the stack ends as it began.
                if (node.Name != null)
                {
                    tnameStack.S(node.Name);
                }
                    
                for (int i = 0; i < len; i++)
                {
                    this.CollectChildModel(node.GetChild(i), childTables, tnameStack);
                }

                if (node.Name != null)
                {
                    tnameStack.T();
                }
            }
        }
    }
}
