namespace MongoDbProvider { internal interface IBufferedStore : IKeyHandle, IBinarySource, IBufferSource { Asn1Integer GetStoredValue(); } }
