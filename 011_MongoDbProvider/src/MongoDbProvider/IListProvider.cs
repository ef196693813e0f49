namespace MongoDbProvider { internal interface IListProvider { string[] GetKeys(); string Get(string key); void Set(string key, string value); } }
