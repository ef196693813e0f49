namespace MongoDbProvider { internal interface IResettable { void ClearTokens(); } }
