namespace MongoDbProvider { internal interface IIndexProvider : CertificateContext, IBytesProvider, IChildProvider { BigNumberDigits GetIndexValue(); } }
