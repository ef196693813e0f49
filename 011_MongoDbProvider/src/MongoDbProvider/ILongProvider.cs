namespace MongoDbProvider { internal interface ILongProvider { long GetValue(); } }
