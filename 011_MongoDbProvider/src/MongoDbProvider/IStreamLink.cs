namespace MongoDbProvider { internal interface IStreamLink : IByteWriter { void SetTarget(IByteWriter target); } }
