namespace MongoDbProvider { internal interface IReadableStore : IPrivateKeyParams, IBinarySource, IResultProvider { Asn1Integer GetPrivateValue(); } }
