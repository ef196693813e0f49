namespace MongoDbProvider { internal interface IStreamWriterB { void WriteText(string text); void WriteFile(byte[] data, string name, string type, string path, bool[] flags); } }
