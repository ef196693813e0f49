namespace MongoDbProvider { internal interface IColumnMapper { EvdeFen.Sql.SqlExpression Map(EvdeFen.Sql.SqlColumn column); bool CanMap(EvdeFen.Sql.SqlColumn column); } }
