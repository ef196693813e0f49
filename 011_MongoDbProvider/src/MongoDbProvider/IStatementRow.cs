namespace MongoDbProvider { internal interface IStatementRow : IRowAccessor { void AddRow(); void SetValue(int column, string value); bool IsFull(); void Clear(); } }
