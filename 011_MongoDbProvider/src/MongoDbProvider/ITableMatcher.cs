namespace MongoDbProvider { internal interface ITableMatcher { bool Matches(EvdeFen.Sql.SqlTable left, EvdeFen.Sql.SqlTable right); } }
