namespace MongoDbProvider { internal interface IRowSource : IRowCollection { IRowAccessor GetCurrentBuffer(); } }
