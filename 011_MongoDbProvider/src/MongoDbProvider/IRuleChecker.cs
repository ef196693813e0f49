namespace MongoDbProvider { internal interface IRuleChecker { bool Check(FileSession session, string rule); } }
