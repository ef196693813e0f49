namespace MongoDbProvider { internal interface ISourceA : IFieldProvider, CertificateContext, IBytesProvider { BigNumberDigits GetPublicValue(); } }
