namespace MongoDbProvider { internal interface IPathResolver { string Localize(string path, string culture); } }
