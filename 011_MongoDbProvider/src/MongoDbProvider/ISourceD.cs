namespace MongoDbProvider { internal interface ISourceD : CertificateContext, IBytesProvider, IValueProvider { BigNumberDigits GetPublicValue(); } }
