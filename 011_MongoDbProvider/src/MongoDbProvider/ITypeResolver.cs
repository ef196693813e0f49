namespace MongoDbProvider { internal interface ITypeResolver { System.Type ResolveType(string name); object CreateInstance(string name); } }
