namespace MongoDbProvider { internal interface IBinarySource { byte[] EncodeKey(); } }
