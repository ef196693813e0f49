namespace MongoDbProvider { internal interface IErrorSink { void Report(System.Exception exception); void Report(string message); void Report(string name, string message); } }
