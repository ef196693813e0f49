namespace MongoDbProvider { internal interface ISink { void Serialize(ElementNode node); object GetResult(); } }
