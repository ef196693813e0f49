namespace MongoDbProvider { internal interface IQueryRewriter { EvdeFen.Sql.SQLQuery[] Rewrite(MongoDbConnection2 connection, EvdeFen.Sql.SQLQuery query); } }
