namespace MongoDbProvider { internal interface IErrorLogger { void WriteLogMessage(string message, int level); void WriteLogException(System.Exception exception, int level); } }
