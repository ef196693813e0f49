namespace MongoDbProvider { public interface IDocumentSource { ItemList<string> ListSchemas(); string GetSchemaByName(string name); } }
