namespace MongoDbProvider { internal interface ISourceB : IFieldProvider, KeyContainer, IBytesProvider { BigNumberDigits GetPrivateValue(); } }
