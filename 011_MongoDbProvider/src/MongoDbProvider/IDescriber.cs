namespace MongoDbProvider { internal interface IDescriber { string GetSchemaDescription(); void HandleCreateSchema(ISymbolTable table); } }
