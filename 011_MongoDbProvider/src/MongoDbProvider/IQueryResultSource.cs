namespace MongoDbProvider { internal interface IQueryResultSource : IKeyHandle, IBinarySource, IResultProvider { ICurvePoint GetPoint(); } }
