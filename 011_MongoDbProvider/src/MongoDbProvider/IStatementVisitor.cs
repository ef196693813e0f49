namespace MongoDbProvider { internal interface IStatementVisitor { void Visit(EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.IDataMetadata metadata); } }
