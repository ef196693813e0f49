namespace MongoDbProvider { internal interface IResultProvider { CurveParameters GetCurve(); } }
