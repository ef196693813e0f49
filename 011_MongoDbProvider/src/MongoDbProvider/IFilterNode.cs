namespace MongoDbProvider { internal interface IFilterNode : IJoinNode, IColumnNode, ICollectionBase, IObjectNode { EvdeFen.Sql.SqlConditionNode GetCondition(); EvdeFen.Sql.SqlJoin GetJoin(); } }
