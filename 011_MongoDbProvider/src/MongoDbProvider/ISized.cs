namespace MongoDbProvider { internal interface ISized { int GetSize(); } }
