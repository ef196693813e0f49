namespace MongoDbProvider { internal interface IChunkReader { bool Write(byte[] buffer, int offset, int count); } }
