namespace MongoDbProvider { internal interface IRecordSource : IFieldSource, IPrivateKeyParams, IBinarySource { Asn1Integer GetRecordValue(); } }
