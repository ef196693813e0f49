namespace MongoDbProvider { internal interface IRowWriter { void WriteRows(int index, ItemList<ResultRow> rows); } }
