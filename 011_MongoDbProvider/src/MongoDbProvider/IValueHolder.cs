namespace MongoDbProvider { internal interface IValueHolder { object GetUserState(); void SetUserState(object state); } }
