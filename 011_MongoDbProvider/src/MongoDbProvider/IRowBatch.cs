namespace MongoDbProvider { internal interface IRowBatch { bool AddRow(object[] row); object[] GetRow(int index); int RowCount(); void ClearRows(); } }
