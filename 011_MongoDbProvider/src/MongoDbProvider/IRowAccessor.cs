namespace MongoDbProvider { internal interface IRowAccessor { string[] GetColumnNames(); int GetColumnCount(); int GetRowCount(); string GetValue(int row, int column); void Publish(); } }
