namespace MongoDbProvider { internal interface IAttributeMapper { System.Attribute FilterAttribute(System.Attribute attribute); } }
