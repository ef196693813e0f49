namespace MongoDbProvider { internal interface IResourceTable { void Register(string name, IResettable resource); IResettable Get(string name); void Remove(string name); void Clear(); } }
