namespace MongoDbProvider { internal interface ITextWriter { void LogError(int code, string message); } }
