namespace MongoDbProvider { internal interface IWriterB : IRawWriter { void OnFilesListed(int count, string[] files); } }
