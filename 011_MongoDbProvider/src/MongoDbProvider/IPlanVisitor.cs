namespace MongoDbProvider { internal interface IPlanVisitor { void Visit(PlanNode node); } }
