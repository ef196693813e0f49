namespace MongoDbProvider { internal interface IByteWriter { void Write(byte[] buffer, int offset, int count); } }
