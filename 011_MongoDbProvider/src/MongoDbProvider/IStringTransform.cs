namespace MongoDbProvider { internal interface IStringTransform { string Transform(string value); string Combine(string first, string second); string[] GetNames(); string GetDefault(); } }
