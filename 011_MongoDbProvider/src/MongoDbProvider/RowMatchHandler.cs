namespace MongoDbProvider { internal delegate bool RowMatchHandler(ResolverException error, RequestState state); }
