namespace MongoDbProvider { internal interface IJoinNode : IColumnNode, ICollectionBase, IObjectNode { bool IsOuterJoin(); bool IsLeftJoin(); } }
