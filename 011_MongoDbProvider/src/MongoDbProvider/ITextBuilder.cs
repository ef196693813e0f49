namespace MongoDbProvider { internal interface ITextBuilder { string Build(string[] names, string[] values); string GetText(); } }
