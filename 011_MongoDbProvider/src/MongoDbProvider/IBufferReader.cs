namespace MongoDbProvider { internal interface IBufferReader { bool TryRead(int index, out byte[] buffer, out int offset, out int length, out System.Text.Encoding encoding); } }
