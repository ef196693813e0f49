namespace MongoDbProvider { internal interface IDecoder { string Decode(ResultRow row, string[] names); string GetName(); } }
