namespace MongoDbProvider { internal interface IValueSetter { void SetValue(string value); } }
