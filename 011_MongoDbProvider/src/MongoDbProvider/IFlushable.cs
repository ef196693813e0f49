namespace MongoDbProvider { internal interface IFlushable { void Flush(); } }
