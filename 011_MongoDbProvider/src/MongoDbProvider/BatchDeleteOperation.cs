using System;

namespace MongoDbProvider
{
    /// <summary>
    /// [KO] bson 기본 명령 기반 일괄 삭제 처리 서비스를 표현합니다.
    /// [EN] Represents a batch delete processing service based on bson basic commands.
    /// </summary>
    internal sealed class BatchDeleteOperation : BatchQueryCommand, EvdeFen.Sql.IBatchOperationMgr, ITextWriter
    {
        /// <summary>
        /// Collects one delete statement per AddBatch into a single delete command and sends it all
        /// in ExecuteBatch.
        /// </summary>
        public BatchDeleteOperation(EvdeFen.Sql.IDataConnection conn, ServerConnection qModel) : base(conn, qModel)
        {

        }

        /// <summary>
        /// [KO] 쿼리를 일괄 작업 목록에 추가합니다.
        /// [EN] Adds a query to the list of batch jobs.
        /// </summary>
        /// <param name="parser">[KO] Query 파서 객체 [EN] Query parser object</param>
        public void AddBatch(EvdeFen.Sql.SqlParser parser)
        {
            this.AddBatch(parser, null);
        }

        /// <summary>
        /// [KO] 쿼리를 일괄 작업 목록에 추가합니다.
        /// [EN] Adds a query to the list of batch jobs.
        /// </summary>
        /// <param name="parameters">[KO] 수행할 쿼리 정보 객체 [EN] Query information object to perform</param>
        public void AddBatch(EvdeFen.Sql.SqlParser parser, EvdeFen.Sql.QueryParameterCollection parameters)
        {
            // The first statement opens the command document with the target table; later ones
            // only add entries to the open "deletes" array.
            if (Writer == null)
            {
                base.Database = SqlHelpers.ResolveSchema(parser.GetDelete().GetTable(), Config);

                Writer = new BsonWriter(this);
                Writer.WriteStartDocument();

                Writer.WriteStartElement("delete", 2);
                Writer.SetValue(parser.GetDelete().GetTable().GetName());
                Writer.CloseElement();

                Writer.WriteStartElement("deletes", 4);

                parser.GetDelete().Accept(new ColumnMetadataVisitor(this.Connection, Config.Database, parser.GetDelete().GetTableName()));
            }


            // 데이타 처리 문서(Data Document)
            Writer.WriteStartElement(string.Concat(BatchSize), 3);
            WriteKeyCriteria(parser.GetDelete(), parameters);

            Writer.WriteStartElement("limit", 1);
            // limit 1 deletes one matching document, limit 0 deletes all matches.
            if (Config.SingleRemove)
            {
                Writer.SetValue("1");
            }
            else
            {
                Writer.SetValue("0");
            }
            Writer.CloseElement();

            Writer.CloseElement();

            BatchSize++;
        }
        /// <summary>
        /// [KO] 일괄 쿼리를 실행합니다.
        /// [EN] Execute batch queries.
        /// </summary>
        public int[] ExecuteBatch()
        {
            try
            {
                // An authentication failure is reported as a missing database.
                Owner.Authenticate(Database);
            }
            catch (ResolverException)
            {
                throw MessageResources.CreateException("executeQuery", "The database '{0}' doesn't exist.", new object[] { Database });
            }

            // finalize the each batch document
            Writer.CloseElement();  // protocol message
            Writer.CloseCurrent(); // mongodb batch queries

            // 통신하여 결과 처리
            ReadRequest request = new ReadRequest(Database, MessageBuilder.CommandCollection, Config.SlaveOk);
            // -1 as MaxRows for the command request.
            request.MaxRows = -1;
            request.Parameters = Writer;
            request.Payload = new byte[0];

            ReaderFactory reGetMore = new SingleRootReaderFactory(Config, PathNode.ParseRecord("ok, n", "ok, n"));
            

            ChunkedReader dr = new ChunkedReader(Owner, request, reGetMore);
            // A single Advance reads the command reply with its ok and n fields; then the reader
            // is released.
            dr.Advance();
            dr.ReleaseAll();

            // Result arrays are sized to the number of queued statements.
            AffectedRows = new int[BatchSize];
            Errors = new System.Exception[BatchSize];
            LastResultInfoBuilder.WriteErrorResults(AffectedRows, Errors, null);

            return AffectedRows;
        }
    }
}
