namespace MongoDbProvider { internal interface IFieldProvider { IRecordReader GetReader(); } }
