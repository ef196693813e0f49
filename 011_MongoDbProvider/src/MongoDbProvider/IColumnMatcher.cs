namespace MongoDbProvider { internal interface IColumnMatcher { bool Matches(EvdeFen.Sql.SqlColumn left, EvdeFen.Sql.SqlColumn right); } }
