namespace MongoDbProvider { internal interface IRecordBinder { void Bind(RequestState state); void SetData(RecordData data); string GetName(); } }
