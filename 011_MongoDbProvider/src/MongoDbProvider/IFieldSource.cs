namespace MongoDbProvider { internal interface IFieldSource { IValueSource GetValueSource(); } }
