namespace MongoDbProvider { internal interface IRowCounter { int GetRowCount(); } }
