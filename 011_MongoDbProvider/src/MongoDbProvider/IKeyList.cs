namespace MongoDbProvider { internal interface IKeyList { void Add(IRowList row); void Remove(IRowList row); IRowList GetFirst(); int GetCount(); void Clear(); } }
