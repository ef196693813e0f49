namespace MongoDbProvider { internal interface IVisitor { void Visit(VisitContext context); } }
