namespace MongoDbProvider { internal interface ISchemaVisitor { void Visit(ResultRow row); } }
