namespace MongoDbProvider { internal interface IPageProvider { ItemList<IRowList> GetResultRows(); } }
