namespace MongoDbProvider { internal interface IScalarNode : IObjectNode { IScalarNode GetChild(int index); int GetChildCount(); bool IsLeaf(); } }
