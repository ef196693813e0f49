namespace MongoDbProvider { internal delegate void NodeVisitHandler(RequestState state); }
