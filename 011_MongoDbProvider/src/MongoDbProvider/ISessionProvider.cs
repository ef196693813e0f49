namespace MongoDbProvider { internal interface ISessionProvider { ResultSetFactoryBase CreateExecutor(); } }
