namespace MongoDbProvider { internal interface IVisitorBase<TValue> { void Visit<TResult>(IMapper<TResult, TValue> mapper); IVisitorBase<TValue> GetSource(); } }
