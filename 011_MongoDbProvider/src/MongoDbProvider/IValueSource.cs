namespace MongoDbProvider { internal interface IValueSource { Asn1Integer GetFirstValue(); Asn1Integer GetSecondValue(); Asn1Integer GetThirdValue(); } }
