namespace MongoDbProvider { internal interface INodeVisitor { void Enter(ISymbolTable table); void Leave(ISymbolTable table); } }
