namespace MongoDbProvider { internal interface IChunkWriter { void Write(byte[] buffer, int offset, int count); } }
