namespace MongoDbProvider { internal interface ISeekableStore : IFieldSource, IKeyHandle, IBinarySource { Asn1Integer GetPublicValue(); } }
