namespace MongoDbProvider { internal interface IMapper<TResult, TValue> { TResult Map(IVisitorBase<TValue> source, TValue value); } }
