namespace MongoDbProvider { internal interface IBytesProvider { byte[] GetBytes(); } }
