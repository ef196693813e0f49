namespace MongoDbProvider { internal interface ISourceC : KeyContainer, IBytesProvider, IValueProvider { BigNumberDigits GetPrivateValue(); } }
