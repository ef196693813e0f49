namespace MongoDbProvider { internal interface ILabelSetter { void SetToken(string token); } }
