namespace MongoDbProvider { internal interface IChildProvider { ChildKey GetChild(); } }
