namespace MongoDbProvider { internal interface IBufferSource { Asn1Integer GetBufferValue(); } }
