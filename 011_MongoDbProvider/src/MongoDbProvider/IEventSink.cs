namespace MongoDbProvider { internal interface IEventSink { void Attach(ISymbolTable table); void Publish(ItemList<ResultRow> rows); } }
