namespace MongoDbProvider { internal interface IHasMore { bool HasMore(); } }
