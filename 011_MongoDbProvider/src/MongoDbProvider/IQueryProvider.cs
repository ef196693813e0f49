namespace MongoDbProvider { internal interface IQueryProvider { bool HasNextDocument(); ElementNode NextDocument(); } }
