namespace MongoDbProvider { internal interface IGroupCollector { int GetCount(); void SetCount(int count); void AddColumn(ISqlColumnNode column); ItemList<ISqlColumnNode> GetColumns(); } }
