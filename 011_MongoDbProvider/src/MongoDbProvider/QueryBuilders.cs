/*
 * Turns parsed SQL statements into MongoDB command documents, and supplies column metadata for the
 * tables those statements touch. Three metadata providers differ in their source.
 * DefaultColumnReader infers fields by reading documents, ConnectionColumnReader asks the
 * connection and falls back to reading documents, and DirectColumnReader asks the connection with
 * no fallback. The query builders emit BSON header and footer byte arrays: a find query with
 * $query and $orderby, a count command, a join variant that wraps criteria in $elemMatch, a
 * pass-through of JSON find filters, and an aggregate pipeline. QueryBuilderBase.Initialize stores
 * the ORDER BY, HAVING, GROUP BY, limit, offset and DISTINCT parts that the header writers later
 * read.
 */
namespace MongoDbProvider {
    /// <summary>
    /// Infers columns by reading documents from a query provider and merging their top-level fields
    /// into one NamedItemList, so the reported columns depend on what the read documents contain.
    /// </summary>
    internal sealed class DefaultColumnReader: MetadataProviderBase {
        protected internal DefaultColumnReader(ServerConnection client, string databaseName): base(client, databaseName) {
        }
        /// <summary>
        /// Provider choice: an assigned ResultSink wins. Otherwise a RowScanDepth of -1 selects
        /// ResultSetReader2, and any other depth selects QueryExecutor3.
        /// </summary>
        protected internal override EvdeFen.Sql.ColumnInfo[] GetColumnsForTable(string schema, string table) {
            IQueryProvider provider;
            if (ResultSink != null) {
                provider = ResultSink;
            }
            else if (Settings.RowScanDepth == -1) {
                provider = new ResultSetReader2(Client, schema, table);
            }
            else {
                provider = new QueryExecutor3(Client, schema, table);
            }
            // Every document the provider yields is folded into this one field list before any
            // ColumnInfo is built.
            NamedItemList fields = CollectFields(provider, table);
            ItemList<EvdeFen.Sql.ColumnInfo> columns = MetadataProviderBase.BuildColumnInfoList(fields, DatabaseName, schema, Client);
            // When no columns come out of the collected fields, one column is still reported at
            // ordinal 0: an escaped _id field. Its model is built with the flag that
            // ConnectionColumnReader fills from GetIsKey set to true, and histogram slot 7 is
            // bumped once.
            if (columns.GetCount() == 0) {
                ByteFrequencyModel idModel = new ByteFrequencyModel(MetadataProviderBase.EscapeString("_id", Settings.PeriodsSeparator), true);
                idModel.Histogram[7]++;
                columns.Add(MetadataProviderBase.ColumnInfoFactory.CreateFromField(0, DatabaseName, schema, table, idModel, Client));
            }
            return columns.ToArray(typeof (EvdeFen.Sql.ColumnInfo));
        }
        /// <summary>
        /// value must be an SqlStatement, because the cast throws InvalidCastException otherwise.
        /// The statement's column list is handed both to the provider and to BuildColumnInfos, so
        /// both see which columns the statement selects.
        /// </summary>
        protected internal override EvdeFen.Sql.ColumnInfo[] GetColumnsByValue(string schema, object value) {
            EvdeFen.Sql.SqlStatement statement = (EvdeFen.Sql.SqlStatement)value;
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = statement.GetColumns();
            EvdeFen.Sql.SqlTable table = statement.GetTable();
            IQueryProvider provider;
            if (ResultSink != null) {
                provider = ResultSink;
            }
            else if (Settings.RowScanDepth == -1) {
                provider = new ResultSetReader2(Client, schema, table.GetName(), columns);
            }
            else {
                provider = new QueryExecutor3(Client, schema, table.GetName(), columns);
            }
            NamedItemList fields = CollectFields(provider, table.GetName());
            ItemList<EvdeFen.Sql.ColumnInfo> infos = MetadataProviderBase.BuildColumnInfos(DatabaseName, schema, columns, table, fields, Client);
            return infos.ToArray(typeof (EvdeFen.Sql.ColumnInfo));
        }
        /// <summary>
        /// Drains the provider, looping until HasNextDocument reports false. An exception from
        /// HasNextDocument is logged at level 0 and treated as the end of data, so the caller gets
        /// whatever fields were gathered so far. An exception from NextDocument is not caught and
        /// propagates.
        /// </summary>
        private NamedItemList CollectFields(IQueryProvider provider, string table) {
            NamedItemList fields = new NamedItemList(table);
            while (true) {
                bool hasNext = false;
                try {
                    hasNext = provider.HasNextDocument();
                }
                catch (System.Exception ex) {
                    Client.Log(StringUtil.GetExceptionMessage(ex), 0);
                }
                if (!hasNext) {
                    break;
                }
                ElementNode document = provider.NextDocument();
                // Only the top-level children of each document are walked here. Children whose
                // Type is 4 go to CollectArray, and every other child goes to CollectField, which
                // also receives the FlattenObjects setting.
                for (int i = 0; i < document.GetChildCount(); i++) {
                    ElementNode child = document.GetChild(i);
                    if (child.Type == 4) {
                        CollectArray(fields, child);
                    }
                    else {
                        CollectField(fields, child, Settings.FlattenObjects);
                    }
                }
            }
            return fields;
        }
    }

    /// <summary>
    /// Reads column metadata through an IDataConnection, logging failures instead of throwing them.
    /// </summary>
    internal sealed class ConnectionColumnReader: MetadataProviderBase {
        private readonly EvdeFen.Sql.IDataConnection connection;
        protected internal ConnectionColumnReader(EvdeFen.Sql.IDataConnection connection, ServerConnection client, string databaseName): base(client, databaseName) {
            this.connection = connection;
        }
        /// <summary>
        /// Any exception from the connection is logged and an empty array is returned. Unlike
        /// GetColumnsByValue, this method has no fallback to reading documents.
        /// </summary>
        protected internal override EvdeFen.Sql.ColumnInfo[] GetColumnsForTable(string schema, string table) {
            try {
                return connection.GetColumns(DatabaseName, schema, table);
            }
            catch (System.Exception ex) {
                Client.Log(StringUtil.GetExceptionMessage(ex), 0);
            }
            return new EvdeFen.Sql.ColumnInfo[0];
        }
        /// <summary>
        /// Builds one ColumnInfo per selected column, in statement order. If the table metadata
        /// lookup throws or returns null, the whole request goes to a new DefaultColumnReader on
        /// the same client and database, which infers the columns from documents instead.
        /// </summary>
        protected internal override EvdeFen.Sql.ColumnInfo[] GetColumnsByValue(string schema, object value) {
            EvdeFen.Sql.SqlStatement statement = (EvdeFen.Sql.SqlStatement)value;
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = statement.GetColumns();
            EvdeFen.Sql.SqlTable table = statement.GetTable();
            TableMetadata metadata = null;
            try {
                metadata = DataTypeMapper.GetTableMetadata(connection, DatabaseName, schema, table.GetName());
            }
            catch (System.Exception ex) {
                Client.Log(StringUtil.GetExceptionMessage(ex), 0);
            }
            if (metadata == null) {
                DefaultColumnReader reader = new DefaultColumnReader(Client, DatabaseName);
                return reader.GetColumnsByValue(schema, value);
            }
            // The result has exactly columns.Size() entries, and the loop fills every slot.
            EvdeFen.Sql.ColumnInfo[] result = new EvdeFen.Sql.ColumnInfo[columns.Size()];
            for (int i = 0; i < columns.Size(); i++) {
                EvdeFen.Sql.SqlColumn column = columns.Get(i);
                EvdeFen.Sql.ColumnInfo info = null;
                // Metadata already attached to the column takes precedence. Otherwise the column
                // is looked up by name in the table metadata, and a lookup exception leaves info
                // null rather than failing the call.
                if (column.GetMetadata() != null) {
                    info = column.GetMetadata().GetInfo();
                }
                else {
                    try {
                        info = metadata.GetColumn(column.GetColumnName());
                    }
                    catch (System.Exception) {
                    }
                }
                // The model's key flag comes from the found info, and is false when nothing was
                // found. A found column bumps the histogram slot that GetTypeIndex returns for its
                // type name, while an unfound one bumps slot 2. Example: three selected columns
                // where only the second is unknown give three entries, and only the second uses
                // slot 2.
                ByteFrequencyModel model = new ByteFrequencyModel(column.GetColumnName(), info != null ? info.GetIsKey(): false);
                if (info != null) {
                    model.Histogram[MetadataProviderBase.GetTypeIndex(info.GetDataTypeName())]++;
                }
                else {
                    model.Histogram[2]++;
                }
                result[i] = MetadataProviderBase.ColumnInfoFactory.CreateFromColumn(i, DatabaseName, schema, column, table, model, Client);
            }
            return result;
        }
    }

    /// <summary>
    /// Reads column metadata through the connection without catching anything, so connection and
    /// lookup exceptions reach the caller.
    /// </summary>
    internal sealed class DirectColumnReader: MetadataProviderBase {
        private readonly EvdeFen.Sql.IDataConnection connection;
        public DirectColumnReader(EvdeFen.Sql.IDataConnection connection, ServerConnection client, string databaseName): base(client, databaseName) {
            this.connection = connection;
        }
        protected internal override EvdeFen.Sql.ColumnInfo[] GetColumnsForTable(string schema, string table) {
            EvdeFen.Sql.ColumnInfo[] columns = connection.GetColumns(DatabaseName, schema, table);
            return columns;
        }
        /// <summary>
        /// No fallback exists here. Each column takes one of three paths: its attached metadata, a
        /// lookup by name in the table metadata for a plain SqlGeneralColumn, or a synthetic
        /// MetaInfo for any other column kind.
        /// </summary>
        protected internal override EvdeFen.Sql.ColumnInfo[] GetColumnsByValue(string schema, object value) {
            EvdeFen.Sql.SqlStatement statement = (EvdeFen.Sql.SqlStatement)value;
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = statement.GetColumns();
            EvdeFen.Sql.SqlTable table = statement.GetTable();
            // Metadata is looked up by the table name, not the table alias.
            TableMetadata metadata = DataTypeMapper.GetTableMetadata(connection, DatabaseName, schema, table.GetName());
            EvdeFen.Sql.ColumnInfo[] result = new EvdeFen.Sql.ColumnInfo[columns.Size()];
            // The mapper comes from the connection when it is a MongoDbConnection2, and is
            // otherwise a ColumnTypeMapper built with null. It is used only to produce textType.
            DataTypeMapper2 mapper;
            if (connection is MongoDbConnection2) {
                mapper = ((MongoDbConnection2)connection).GetMetadataProvider();
            }
            else {
                mapper = new ColumnTypeMapper(null);
            }
            // textType is created once, outside the loop. Its ColumnSize, Precision and Scale are
            // shared by every entry that takes the synthetic branch.
            EvdeFen.Sql.ResultDataType textType = mapper.CreateResultDataType(16, null, null, null);
            for (int i = 0; i < columns.Size(); i++) {
                EvdeFen.Sql.SqlColumn column = columns.Get(i);
                EvdeFen.Sql.ColumnInfo info;
                if (column.GetMetadata() != null) {
                    info = column.GetMetadata().GetInfo();
                }
                else if (column is EvdeFen.Sql.SqlGeneralColumn) {
                    info = metadata.GetColumn(column.GetColumnName());
                }
                else {
                    // These entries carry type code 16, matching textType, together with the
                    // column name and alias, and no catalog, schema or table. continue skips the
                    // ToMetaInfo call that would otherwise overwrite the slot.
                    result[i] = new EvdeFen.Sql.MetaInfo(i, null, null, null, null, column.GetColumnName(), column.GetAlias(), 16, 0, textType.ColumnSize, textType.Precision, textType.Scale, false, false, false, true, true, false, false, null, null, null);
                    continue;
                }
                result[i] = SqlHelpers.ToMetaInfo(i, info, column.GetAlias());
            }
            return result;
        }
    }

    /// <summary>
    /// Base for find-style queries. Initialize captures clauses from a SqlSelectStatement,
    /// GetHeaderBytes writes the query-and-sort document, and GetFooterBytes writes the field
    /// projection.
    /// </summary>
    internal class QueryBuilderBase: StatementTranslatorBase {
        /// <summary>
        /// Holds the HAVING clause, set by SetHaving, not the WHERE clause.
        /// AggregatePipelineBuilder applies it as a $match after grouping.
        /// </summary>
        protected internal EvdeFen.Sql.SqlConditionNode whereCondition;
        /// <summary>
        /// Both start as empty collections, but Initialize replaces them with whatever the
        /// statement returns. WritePipeline checks both for null before using them.
        /// </summary>
        protected internal EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> orderSpecs = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec>();
        protected internal EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> groupExpressions = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();
        protected internal QueryBuilderBase(EvdeFen.Sql.IDataConnection connection, MongoConnectionSettings settings, TextBuffer buffer) : base(connection, settings, buffer) {
        }
        /// <summary>
        /// When the statement is an SqlQueryStatement with a formula column named in
        /// SqlHelpers.TextualTypeNames, the selected columns are dropped and the base builder
        /// receives an empty collection instead.
        /// </summary>
        protected internal override ItemList<ColumnEntry> BuildColumnEntries(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns) {
            if (Statement is EvdeFen.Sql.SqlQueryStatement && SqlHelpers.HasFormulaColumnNamed((EvdeFen.Sql.SqlQueryStatement)Statement, SqlHelpers.TextualTypeNames)) {
                return base.BuildColumnEntries(new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>());
            }
            return base.BuildColumnEntries(columns);
        }
        /// <summary>
        /// Produces $query holding the condition, then the read preference when one is set, then
        /// $orderby. $orderby is written even with no sort specs, in which case it is an empty
        /// document.
        /// </summary>
        protected internal override byte[] GetHeaderBytes() {
            BsonWriter writer = new BsonWriter(this);
            writer.WriteStartDocument();
            writer.WriteStartElement("$query", 3);
            WriteCondition(writer, Condition);
            writer.CloseElement();
            if (!StringUtil.IsEmpty(Settings.ReadPreference)) {
                StatementTranslatorBase.WriteReadPreference(writer, Settings.ReadPreference);
            }
            writer.WriteStartElement("$orderby", 3);
            WriteSortOrder(writer, orderSpecs);
            writer.CloseElement();
            writer.CloseCurrent();
            return writer.ToByteArray();
        }
        /// <summary>
        /// The projection goes through the virtual BuildColumnEntries, so a subclass such as
        /// JoinQueryBuilder changes which fields are projected.
        /// </summary>
        protected internal override byte[] GetFooterBytes() {
            BsonWriter writer = new BsonWriter(null);
            writer.WriteStartDocument();
            ItemList<ColumnEntry> entries = BuildColumnEntries(Columns);
            MongoQueryHelpers.WriteProjection(writer, entries);
            writer.CloseCurrent();
            return writer.ToByteArray();
        }
        /// <summary>
        /// Fills the state that header and footer writing read, so it must run first. It casts the
        /// statement to SqlSelectStatement, which throws for other kinds. It stores the limit in
        /// ColumnOrdinal, the offset in RowOrdinal and the DISTINCT flag in HasFilter, and the
        /// pipeline treats -1 in either ordinal as absent.
        /// </summary>
        protected internal override void Initialize(EvdeFen.Sql.SqlStatement statement) {
            base.Initialize(statement);
            EvdeFen.Sql.SqlSelectStatement select = (EvdeFen.Sql.SqlSelectStatement)Statement;
            SetOrderBy(select.GetOrderBy());
            SetHaving(select.GetHavingClause());
            SetGroupBy(select.GetGroupBy());
            ColumnOrdinal = select.GetLimit();
            RowOrdinal = select.GetOffset();
            HasFilter = select.IsDistinct();
        }
        /// <summary>
        /// Each resolved column name is parsed with PathNode.ParseDelimited using the first
        /// PeriodsSeparator character, then rebuilt with '.' as the joiner, so PeriodsSeparator
        /// must not be empty. Ascending writes the string "1" and descending writes "-1".
        /// </summary>
        protected internal virtual void WriteSortOrder(BsonWriter writer, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> specs) {
            foreach (EvdeFen.Sql.SqlOrderSpec spec in specs) {
                PathNode path = PathNode.ParseDelimited(spec.GetResolvedColumnName(), spec.GetResolvedColumnName(), ",", Settings.PeriodsSeparator[0]);
                writer.WriteStartElement(PathNode.BuildPathString(path, "."), 16);
                if (spec.GetOrder() == EvdeFen.Sql.SortOrder.Asc) {
                    writer.SetValue("1");
                }
                else {
                    writer.SetValue("-1");
                }
                writer.CloseElement();
            }
        }
        private void SetGroupBy(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> expressions) {
            groupExpressions = expressions;
        }
        private void SetHaving(EvdeFen.Sql.SqlConditionNode condition) {
            whereCondition = condition;
        }
        private void SetOrderBy(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> specs) {
            this.orderSpecs = specs;
        }
    }

    /// <summary>
    /// Builds a count command holding count set to the table name and query set to the WHERE
    /// condition, using its own new TextBuffer.
    /// </summary>
    internal sealed class CountQueryBuilder: StatementTranslatorBase {
        public CountQueryBuilder(EvdeFen.Sql.IDataConnection connection, MongoConnectionSettings settings): base(connection, settings, new TextBuffer()) {
        }
        protected internal override byte[] GetHeaderBytes() {
            BsonWriter writer = new BsonWriter(null);
            writer.WriteStartDocument();
            writer.WriteStartElement("count", 2);
            writer.SetValue(Table.GetName());
            writer.CloseElement();
            writer.WriteStartElement("query", 3);
            WriteCondition(writer, Condition);
            writer.CloseElement();
            writer.CloseCurrent();
            return writer.ToByteArray();
        }
    }

    /// <summary>
    /// Query builder for a joined table reference. It projects the joined table's columns and
    /// writes criteria on them as $elemMatch conditions under the reference's qualified name.
    /// </summary>
    internal sealed class JoinQueryBuilder: QueryBuilderBase {
        private readonly TableReference tableReference;
        protected internal JoinQueryBuilder(EvdeFen.Sql.IDataConnection connection, MongoConnectionSettings settings, TableReference reference) : base(connection, settings, new TextBuffer()) {
            tableReference = reference;
        }
        /// <summary>
        /// The first entry is always a general column named by the reference's GetDatabaseName().
        /// Further columns are added only when the table has a join, and then only those that have
        /// a table whose name differs from the main table's alias. Example: with main alias a, the
        /// columns a.x, b.y and z give [reference column, b.y], because z has no table.
        /// </summary>
        protected internal override ItemList<ColumnEntry> BuildColumnEntries(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns) {
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> joinedColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
            joinedColumns.Add(new EvdeFen.Sql.SqlGeneralColumn(tableReference.GetDatabaseName()));
            if (Table.HasJoin()) {
                for (int i = 0; i < columns.Size(); i++) {
                    EvdeFen.Sql.SqlColumn column = columns.Get(i);
                    if (column.GetTable() != null && !StringUtil.AreEqual(Table.GetAlias(), column.GetTableName())) {
                        joinedColumns.Add(column);
                    }
                }
            }
            return base.BuildColumnEntries(joinedColumns);
        }
        /// <summary>
        /// These go to the base writer unchanged: left sides that are not columns, unqualified
        /// columns other than P_id, and qualified columns whose table
        /// TableReference.ResolveTableName cannot resolve.
        /// </summary>
        protected internal override void WriteCriteria(BsonWriter writer, EvdeFen.Sql.SqlCriteria criteria) {
            EvdeFen.Sql.SqlExpression left = criteria.GetLeft();
            EvdeFen.Sql.SqlExpression right = criteria.GetRight();
            if (!(left is EvdeFen.Sql.SqlColumn)) {
                base.WriteCriteria(writer, criteria);
                return;
            }
            EvdeFen.Sql.SqlColumn column = (EvdeFen.Sql.SqlColumn)left;
            if (column.GetTable() == null) {
                // An unqualified P_id is rewritten to _id. Its metadata is copied from the table's
                // P_id column when that lookup succeeds. Any exception leaves the metadata null,
                // and the criteria is still written.
                if (StringUtil.AreEqual("P_id", column.GetColumnName())) {
                    EvdeFen.Sql.SqlColumn idColumn = new EvdeFen.Sql.SqlGeneralColumn("_id");
                    EvdeFen.Sql.SqlColumnMeta meta = null;
                    try {
                        string schema = SqlHelpers.ResolveSchema(Table, Settings);
                        TableMetadata metadata = DataTypeMapper.GetTableMetadata(Connection, (string)null, schema, Table.GetName());
                        EvdeFen.Sql.ColumnInfo info = metadata.GetColumn("P_id");
                        meta = new EvdeFen.Sql.SqlColumnMeta(info);
                    }
                    catch (System.Exception) {
                    }
                    idColumn.SetMetadata(meta);
                    base.WriteCriteria(writer, new EvdeFen.Sql.SqlCriteria(idColumn, criteria.GetOperator(), criteria.GetRight()));
                }
                else {
                    base.WriteCriteria(writer, criteria);
                }
                return;
            }
            TableReference reference = TableReference.ResolveTableName(column.GetTable(), Connection);
            if (reference == null) {
                base.WriteCriteria(writer, criteria);
                return;
            }
            // A resolved reference produces qualified name, then $elemMatch, then the comparison,
            // and both elements are closed at the end, innermost first. Example: b.y = 5 becomes a
            // comparison on y inside $elemMatch under b's qualified name.
            writer.WriteStartElement(reference.GetQualifiedName(), 3);
            // P_id is renamed to _id here as well, inside the match.
            if (StringUtil.AreEqual("P_id", column.GetColumnName())) {
                column = new EvdeFen.Sql.SqlGeneralColumn("_id");
            }
            int valueType;
            // valueType is the data type of the evaluated right side, or 16 when the right side
            // cannot be evaluated. It is used only when the column has no attached metadata.
            if (right.IsEvaluatable()) {
                EvdeFen.Sql.SqlValue evaluated = right.Evaluate();
                valueType = evaluated.GetDataType();
            }
            else {
                valueType = 16;
            }
            // The schema and table name come from the column's own table when it has one.
            // Otherwise they come from the statement's table, using GetValidName for the name.
            string schemaName;
            if (column.GetTable() != null) {
                schemaName = SqlHelpers.ResolveSchema(column.GetTable(), Settings);
            }
            else {
                schemaName = SqlHelpers.ResolveSchema(Table, Settings);
            }
            string tableName = column.GetTable() != null ? column.GetTable().GetName(): Table.GetValidName();
            int columnType;
            // Attached metadata decides the column type. Otherwise
            // MongoQueryHelpers.ResolveColumnType looks it up through the connection, receiving
            // valueType as well.
            if (column.GetMetadata() != null) {
                columnType = MetadataProviderBase.MapToSqlType(column.GetMetadata().GetInfo().GetDataType());
            }
            else {
                columnType = MongoQueryHelpers.ResolveColumnType(Connection, schemaName, tableName, column.GetColumnName(), valueType);
            }
            writer.WriteStartElement("$elemMatch", 3);
            MongoQueryHelpers.WriteComparison(column.GetColumnName(), criteria.GetOperator(), right, columnType, writer);
            writer.CloseElement();
            writer.CloseElement();
        }
    }

    /// <summary>
    /// Passes a find command's JSON through without SQL translation: the filter becomes the query
    /// header and the projection becomes the footer. Any other ParsedCommand yields empty documents
    /// for both.
    /// </summary>
    internal sealed class JsonQueryBuilder: StatementTranslatorBase {
        private ParsedCommand command;
        private readonly IUpdateWriter logger;
        protected internal JsonQueryBuilder(EvdeFen.Sql.IDataConnection connection, MongoConnectionSettings settings, IUpdateWriter logger, ParsedCommand command) : base(connection, settings, new TextBuffer()) {
            this.logger = logger;
            this.command = command;
        }
        /// <summary>
        /// A filter that fails to parse is logged only when a logger was supplied, and the header
        /// then falls back to EmptyDocument, as it also does for a null parse result. A parsed
        /// filter is serialized under $query, followed by the read preference when one is set.
        /// </summary>
        protected internal override byte[] GetHeaderBytes() {
            if (!(command is FindCommand3)) {
                return StatementTranslatorBase.EmptyDocument;
            }
            FindCommand3 find = (FindCommand3)command;
            ElementNode filter = null;
            try {
                filter = ElementNode.Parse(find.GetFilter());
            }
            catch (System.Exception ex) {
                if (logger != null) {
                    string message = MessageResources.Format("Unable to parse the json input, {0}, {1}.", new object[] { find.GetFilter(), StringUtil.GetExceptionMessage(ex) });
                    logger.Log(message, 0);
                }
            }
            if (filter == null) {
                return StatementTranslatorBase.EmptyDocument;
            }
            BsonWriter writer = new BsonWriter(null);
            writer.WriteStartDocument();
            writer.WriteStartElement("$query", 3);
            BsonDocumentWriter documentWriter = new BsonDocumentWriter(writer);
            documentWriter.Serialize(filter);
            writer.CloseElement();
            if (!StringUtil.IsEmpty(Settings.ReadPreference)) {
                StatementTranslatorBase.WriteReadPreference(writer, Settings.ReadPreference);
            }
            writer.CloseCurrent();
            return writer.ToByteArray();
        }
        /// <summary>
        /// Follows the same parse-and-log rule as the header. The projection is serialized as a
        /// standalone document without a $query wrapper, and GetResult is cast to byte[].
        /// </summary>
        protected internal override byte[] GetFooterBytes() {
            if (!(command is FindCommand3)) {
                return StatementTranslatorBase.EmptyDocument;
            }
            FindCommand3 find = (FindCommand3)command;
            ElementNode projection = null;
            try {
                projection = ElementNode.Parse(find.GetProjection());
            }
            catch (System.Exception ex) {
                if (logger != null) {
                    string message = MessageResources.Format("Unable to parse the json input, {0}, {1}.", new object[] { find.GetProjection(), StringUtil.GetExceptionMessage(ex) });
                    logger.Log(message, 0);
                }
            }
            if (projection == null) {
                return StatementTranslatorBase.EmptyDocument;
            }
            BsonDocumentWriter documentWriter = new BsonDocumentWriter();
            documentWriter.Serialize(projection);
            return (byte[])documentWriter.GetResult();
        }
    }

    /// <summary>
    /// Translates a select into an aggregate command. Its pipeline runs these stages in order, each
    /// only when its clause is present: $match for WHERE, $group for DISTINCT or GROUP BY, $match
    /// for HAVING, then $sort, $project, $skip and $limit. After $group, each selected column i
    /// lives in a field named g&lt;i&gt;, so criteria and sort keys written later are renamed to
    /// those fields.
    /// </summary>
    internal sealed class AggregatePipelineBuilder: QueryBuilderBase {
        /// <summary>
        /// WritePipeline sets this to 2 before the WHERE $match and to 1 before the HAVING $match.
        /// WriteCriteria renames columns to group fields whenever it is not 2. It starts at 0 and
        /// is not reset after a pipeline is written.
        /// </summary>
        private int matchPhase;
        /// <summary>
        /// Matches columns named exactly _id. WriteProjectStage uses it to check whether the select
        /// list already contains _id.
        /// </summary>
        private readonly AggregatePipelineBuilder.IdColumnComparer<EvdeFen.Sql.SqlColumn> idComparer = new AggregatePipelineBuilder.IdColumnComparer<EvdeFen.Sql.SqlColumn>("_id");
        protected internal AggregatePipelineBuilder(EvdeFen.Sql.IDataConnection connection, MongoConnectionSettings settings, TextBuffer buffer) : base(connection, settings, buffer) {
        }
        /// <summary>
        /// With a read preference, the aggregate fields are nested inside $query next to it.
        /// Without one, they sit at the top level of the document.
        /// </summary>
        protected internal override byte[] GetHeaderBytes() {
            BsonWriter writer = new BsonWriter(this);
            writer.WriteStartDocument();
            if (!StringUtil.IsEmpty(Settings.ReadPreference)) {
                writer.WriteStartElement("$query", 3);
                WriteAggregateCommand(writer);
                writer.CloseElement();
                StatementTranslatorBase.WriteReadPreference(writer, Settings.ReadPreference);
            }
            else {
                WriteAggregateCommand(writer);
            }
            writer.CloseCurrent();
            return writer.ToByteArray();
        }
        /// <summary>
        /// Outside the WHERE phase, a left column found among the selected columns is replaced by
        /// g&lt;index&gt;, the name $group gave it. Example: SELECT a, SUM(b) ... HAVING a &gt; 1
        /// writes g0 &gt; 1. Without attached metadata, the replacement gets a ColumnInfo typed
        /// from the evaluated right side, with size 2000, so that right side must be evaluatable.
        /// </summary>
        protected internal override void WriteCriteria(BsonWriter writer, EvdeFen.Sql.SqlCriteria criteria) {
            EvdeFen.Sql.SqlExpression left = criteria.GetLeft();
            if (left is EvdeFen.Sql.SqlColumn && matchPhase != 2) {
                EvdeFen.Sql.SqlColumn match = MongoQueryHelpers.FindMatchingColumn(Columns, (EvdeFen.Sql.SqlColumn)left);
                if (match != null) {
                    int index = Columns.IndexOf(match);
                    EvdeFen.Sql.SqlColumn groupColumn = new EvdeFen.Sql.SqlGeneralColumn("g" + index);
                    EvdeFen.Sql.SqlColumnMeta meta;
                    if (match.GetMetadata() != null) {
                        meta = match.GetMetadata();
                    }
                    else {
                        EvdeFen.Sql.ColumnInfo info = new EvdeFen.Sql.ColumnInfo(match.GetColumnName(), criteria.GetRight().Evaluate().GetDataType(), 2000);
                        meta = new EvdeFen.Sql.SqlColumnMeta(info);
                    }
                    groupColumn.SetMetadata(meta);
                    base.WriteCriteria(writer, new EvdeFen.Sql.SqlCriteria(groupColumn, criteria.GetOperator(), criteria.GetRight()));
                    return;
                }
            }
            base.WriteCriteria(writer, criteria);
        }
        /// <summary>
        /// A sort column found among the selected columns is written as g&lt;index&gt;. Otherwise
        /// the resolved column name is used as is, with no path conversion. Each order expression
        /// is cast to SqlColumn, so a non-column ORDER BY expression throws InvalidCastException.
        /// </summary>
        protected internal override void WriteSortOrder(BsonWriter writer, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> specs) {
            foreach (EvdeFen.Sql.SqlOrderSpec spec in specs) {
                EvdeFen.Sql.SqlColumn match = MongoQueryHelpers.FindMatchingColumn(Columns, (EvdeFen.Sql.SqlColumn)spec.GetExpr());
                string name = spec.GetResolvedColumnName();
                if (match != null) {
                    int index = Columns.IndexOf(match);
                    name = "g" + index;
                }
                writer.WriteStartElement(name, 16);
                if (spec.GetOrder() == EvdeFen.Sql.SortOrder.Asc) {
                    writer.SetValue("1");
                }
                else {
                    writer.SetValue("-1");
                }
                writer.CloseElement();
            }
        }
        /// <summary>
        /// Writes aggregate set to the table name, then the pipeline array, then an empty cursor
        /// document unless legacyServer, then allowDiskUse set to true when that setting is on.
        /// </summary>
        private void WriteAggregateCommand(BsonWriter writer) {
            writer.WriteStartElement("aggregate", 2);
            writer.SetValue(Table.GetName());
            writer.CloseElement();
            writer.WriteStartElement("pipeline", 4);
            WritePipeline(writer);
            writer.CloseElement();
            // legacyServer is true exactly for ApiVersion below 3.5. Traces: 3.4 gives (false ||
            // true) && true = true, 3.6 gives (false || false) = false, 4.0 gives true && !true =
            // false, and 2.6 gives true && true = true.
            bool legacyServer = (Settings.ApiVersion.Major != 3 || Settings.ApiVersion.Minor < 5) && !(Settings.ApiVersion.Major > 3);
            if (!legacyServer) {
                writer.WriteStartElement("cursor", 3);
                writer.CloseElement();
            }
            if (Settings.AllowDiskUse) {
                writer.WriteStartElement("allowDiskUse", 8);
                writer.SetValue(true);
                writer.CloseElement();
            }
        }
        private void WritePipeline(BsonWriter writer) {
            // stage starts at -1 and is incremented before each stage is written, so the array
            // element names run "0", "1", ... with no gaps, whichever stages are skipped. Example:
            // WHERE plus ORDER BY with selected columns yields 0 = $match, 1 = $sort and 2 =
            // $project.
            int stage = -1;
            if (Condition != null) {
                matchPhase = 2;
                stage++;
                writer.WriteStartElement(stage.ToString(), 3);
                WriteMatchStage(writer, Condition);
                writer.CloseElement();
            }
            // DISTINCT groups by every selected column plus any GROUP BY expressions, and
            // WriteGroupStage drops duplicate keys. Without DISTINCT, a non-null groupExpressions
            // still triggers $group even when it is empty, and WriteGroupStage then writes a bare
            // _id element.
            if (HasFilter) {
                stage++;
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> groupBy = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();
                foreach (EvdeFen.Sql.SqlColumn column in Columns) {
                    groupBy.Add(column);
                }
                if (groupExpressions != null) {
                    foreach (EvdeFen.Sql.SqlExpression expression in groupExpressions) {
                        groupBy.Add(expression);
                    }
                }
                writer.WriteStartElement(stage.ToString(), 3);
                WriteGroupStage(writer, groupBy);
                writer.CloseElement();
            }
            else if (groupExpressions != null) {
                stage++;
                writer.WriteStartElement(stage.ToString(), 3);
                WriteGroupStage(writer, groupExpressions);
                writer.CloseElement();
            }
            if (whereCondition != null) {
                matchPhase = 1;
                stage++;
                writer.WriteStartElement(stage.ToString(), 3);
                WriteMatchStage(writer, whereCondition);
                writer.CloseElement();
            }
            if (orderSpecs != null && orderSpecs.Size() > 0) {
                stage++;
                writer.WriteStartElement(stage.ToString(), 3);
                WriteSortStage(writer, orderSpecs);
                writer.CloseElement();
            }
            if (Columns != null && Columns.Size() > 0) {
                stage++;
                writer.WriteStartElement(stage.ToString(), 3);
                WriteProjectStage(writer, Columns);
                writer.CloseElement();
            }
            // RowOrdinal holds the offset and ColumnOrdinal the limit, both set by Initialize. -1
            // in either means its stage is omitted, and $skip always comes before $limit.
            if (RowOrdinal != -1) {
                stage++;
                writer.WriteStartElement(stage.ToString(), 3);
                WriteSkipStage(writer, RowOrdinal);
                writer.CloseElement();
            }
            if (ColumnOrdinal != -1) {
                stage++;
                writer.WriteStartElement(stage.ToString(), 3);
                WriteLimitStage(writer, ColumnOrdinal);
                writer.CloseElement();
            }
        }
        /// <summary>
        /// Wraps the shared condition writer in $match. How columns are named depends on matchPhase
        /// at the time of the call.
        /// </summary>
        private void WriteMatchStage(BsonWriter writer, EvdeFen.Sql.SqlExpression condition) {
            writer.WriteStartElement("$match", 3);
            WriteCondition(writer, condition);
            writer.CloseElement();
        }
        /// <summary>
        /// Maps the group fields back to output names. If no selected column is _id, an _id entry
        /// with a null source is written first. Column i always reads from $g&lt;i&gt;, and its
        /// output name is the alias when HasAlias is true, otherwise the column path joined with
        /// underscores.
        /// </summary>
        private void WriteProjectStage(BsonWriter writer, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns) {
            writer.WriteStartElement("$project", 3);
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> idColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
            EvdeFen.Sql.SqlUtilities.FetchElement<EvdeFen.Sql.SqlColumn>(columns, idColumns, idComparer);
            if (idColumns.Size() == 0) {
                MongoQueryHelpers.WriteIdCondition(writer, "_id", null);
            }
            for (int i = 0; i < columns.Size(); i++) {
                EvdeFen.Sql.SqlColumn column = columns.Get(i);
                string source = "$g" + i;
                if (column is EvdeFen.Sql.SqlFormulaColumn) {
                    EvdeFen.Sql.SqlFormulaColumn formula = (EvdeFen.Sql.SqlFormulaColumn)column;
                    EvdeFen.Sql.SqlExpression parameter = formula.GetParameters().Get(0);
                    // count_distinct outputs the array size of its group field under the column's
                    // alias.
                    if (StringUtil.AreEqual("count_distinct", formula.GetColumnName())) {
                        MongoQueryHelpers.WriteArraySize(writer, column.GetAlias(), source);
                        continue;
                    }
                    // COUNT(col) repeats WriteGroupStage's test. When col is not a GROUP BY
                    // column, g<i> holds the aggregate operator's output and goes through
                    // WriteArraySizeFilter. When col is grouped, g<i> already holds a $sum of 1
                    // and falls through to a plain copy, as COUNT(*) does.
                    if (StringUtil.AreEqual("count", formula.GetColumnName()) && !(parameter is EvdeFen.Sql.SqlWildcardColumn)) {
                        bool grouped = false;
                        string parameterName = ((EvdeFen.Sql.SqlColumn)parameter).GetColumnName();
                        foreach (EvdeFen.Sql.SqlExpression expression in groupExpressions) {
                            if (expression is EvdeFen.Sql.SqlGeneralColumn && StringUtil.AreEqual(((EvdeFen.Sql.SqlGeneralColumn)expression).GetColumnName(), parameterName)) {
                                grouped = true;
                                break;
                            }
                        }
                        if (!grouped) {
                            MongoQueryHelpers.WriteArraySizeFilter(writer, false, column.GetAlias(), source);
                            continue;
                        }
                    }
                }
                if (column.HasAlias()) {
                    MongoQueryHelpers.WriteIdCondition(writer, column.GetAlias(), source);
                }
                else {
                    PathNode path = PathNode.ParseDelimited(column.GetAlias(), column.GetColumnName(), ",", Settings.PeriodsSeparator[0]);
                    MongoQueryHelpers.WriteIdCondition(writer, PathNode.BuildPathString(path, "_"), source);
                }
            }
            writer.CloseElement();
        }
        /// <summary>
        /// Builds $group with an _id key document followed by g0, g1, and so on. Example: SELECT a,
        /// COUNT(*) GROUP BY a gives an _id key built from a with the value "$" plus its dotted
        /// path, g0 as $first of a, and g1 as a $sum of 1.
        /// </summary>
        private void WriteGroupStage(BsonWriter writer, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> expressions) {
            writer.WriteStartElement("$group", 3);
            // An empty expression list writes _id with no key document.
            if (expressions.Size() == 0) {
                writer.WriteStartElement("_id", 10);
                writer.CloseElement();
            }
            else {
                writer.WriteStartElement("_id", 3);
                TypedHashtable<string, PathNode> keys = new TypedHashtable<string, PathNode>();
                for (int i = 0; i < expressions.Size(); i++) {
                    EvdeFen.Sql.SqlExpression expression = expressions.Get(i);
                    // Only SqlGeneralColumn expressions become keys. Each one is swapped for the
                    // matching selected column when there is one, so that its alias names the key.
                    // An alias containing '.' is reparsed and rebuilt with '_' between its parts.
                    if (!(expression is EvdeFen.Sql.SqlGeneralColumn)) {
                        continue;
                    }
                    EvdeFen.Sql.SqlGeneralColumn general = (EvdeFen.Sql.SqlGeneralColumn)expression;
                    EvdeFen.Sql.SqlColumn column = MongoQueryHelpers.FindMatchingColumn(Columns, general);
                    if (column == null) {
                        column = general;
                    }
                    PathNode path = PathNode.ParseDelimited(column.GetColumnName(), column.GetColumnName(), ",", Settings.PeriodsSeparator[0]);
                    string key;
                    if (column.HasAlias()) {
                        key = column.GetAlias();
                        if (key.IndexOf(".") > -1) {
                            PathNode aliasPath = PathNode.ParseDelimited(column.GetAlias(), column.GetAlias(), ",", Settings.PeriodsSeparator[0]);
                            key = PathNode.BuildPathString(aliasPath, "_");
                        }
                    }
                    else {
                        key = PathNode.BuildPathString(path, "_");
                    }
                    // keys records the key names already written. A repeated key, such as a column
                    // that appears both via DISTINCT and in GROUP BY, is emitted only once.
                    if (!keys.ContainsKey(key)) {
                        keys.Replace(key, path);
                        writer.WriteStartElement(key, 2);
                        writer.SetValue("$" + PathNode.BuildPathString(path, "."));
                        writer.CloseElement();
                    }
                }
                writer.CloseElement();
            }
            // Every selected column i gets an accumulator field g<i>, in select order, and later
            // stages refer to it by that name. A formula maps its name through ToAggregateOperator
            // and reads from "$" plus its parameter's name, but gets no g<i> field when its first
            // parameter is not a column. COUNT(*) and COUNT of a grouped column become a $sum of
            // 1. Plain columns take $first of their dotted path.
            for (int i = 0; i < Columns.Size(); i++) {
                EvdeFen.Sql.SqlColumn column = Columns.Get(i);
                string field = "g" + i;
                if (column is EvdeFen.Sql.SqlFormulaColumn) {
                    EvdeFen.Sql.SqlFormulaColumn formula = (EvdeFen.Sql.SqlFormulaColumn)column;
                    string aggregateOperator = MongoQueryHelpers.ToAggregateOperator(formula.GetColumnName());
                    EvdeFen.Sql.SqlExpression parameter = formula.GetParameters().Get(0);
                    if (!(parameter is EvdeFen.Sql.SqlColumn)) {
                        continue;
                    }
                    string source = "$" + ((EvdeFen.Sql.SqlColumn)parameter).GetColumnName();
                    if (StringUtil.AreEqual("count", formula.GetColumnName())) {
                        if (parameter is EvdeFen.Sql.SqlWildcardColumn) {
                            MongoQueryHelpers.WriteOperatorCondition(writer, field, "$sum", 16, "1");
                            continue;
                        }
                        bool grouped = false;
                        string parameterName = ((EvdeFen.Sql.SqlColumn)parameter).GetColumnName();
                        foreach (EvdeFen.Sql.SqlExpression expression in groupExpressions) {
                            if (expression is EvdeFen.Sql.SqlGeneralColumn && StringUtil.AreEqual(((EvdeFen.Sql.SqlGeneralColumn)expression).GetColumnName(), parameterName)) {
                                grouped = true;
                                break;
                            }
                        }
                        if (grouped) {
                            MongoQueryHelpers.WriteOperatorCondition(writer, field, "$sum", 16, "1");
                            continue;
                        }
                    }
                    MongoQueryHelpers.WriteFieldCondition(writer, field, aggregateOperator, source);
                }
                else {
                    string aggregateOperator = "$first";
                    PathNode path = PathNode.ParseDelimited(column.GetColumnName(), column.GetColumnName(), ",", Settings.PeriodsSeparator[0]);
                    string source = "$" + PathNode.BuildPathString(path, ".");
                    MongoQueryHelpers.WriteFieldCondition(writer, field, aggregateOperator, source);
                }
            }
            writer.CloseElement();
        }
        private void WriteSortStage(BsonWriter writer, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> specs) {
            writer.WriteStartElement("$sort", 3);
            WriteSortOrder(writer, specs);
            writer.CloseElement();
        }
        private void WriteSkipStage(BsonWriter writer, int offset) {
            writer.WriteStartElement("$skip", 16);
            writer.SetValue(offset.ToString());
            writer.CloseElement();
        }
        private void WriteLimitStage(BsonWriter writer, int limit) {
            writer.WriteStartElement("$limit", 16);
            writer.SetValue(limit.ToString());
            writer.CloseElement();
        }
        /// <summary>
        /// All projection happens in the $project stage, so the footer is always the empty
        /// document.
        /// </summary>
        protected internal override byte[] GetFooterBytes() {
            return StatementTranslatorBase.EmptyDocument;
        }
        /// <summary>
        /// Comparer for SqlUtilities.FetchElement. CompareTo returns 0 when the column's name
        /// equals the configured name, and -1 otherwise, including for a null column.
        /// </summary>
        internal sealed class IdColumnComparer<TColumn>: EvdeFen.Sql.ISqlElementComparable<TColumn> where TColumn: EvdeFen.Sql.SqlColumn {
            private readonly string columnName;
            public IdColumnComparer(string columnName) {
                this.columnName = columnName;
            }
            public int CompareTo(TColumn column) {
                if (column == null) {
                    return -1;
                }
                return StringUtil.AreEqual(this.columnName, column.GetColumnName()) ? 0: -1;
            }
        }
    }
}
