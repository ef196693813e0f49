namespace MongoDbProvider { internal interface IStreamSource : IPrivateKeyParams, IBinarySource, IBufferSource { Asn1Integer GetStreamValue(); } }
