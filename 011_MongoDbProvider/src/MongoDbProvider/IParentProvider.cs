namespace MongoDbProvider { internal interface IParentProvider : KeyContainer, IBytesProvider, IChildProvider { ParentKey GetParent(); } }
