namespace MongoDbProvider { internal interface IRegistry { string Lookup(ResultRow row, string[] names); string Describe(ResultRow row); string GetName(); string GetVersion(); } }
