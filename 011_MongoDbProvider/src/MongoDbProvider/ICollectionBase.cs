namespace MongoDbProvider { internal interface ICollectionBase { void AddItem(object item); bool ContainsItem(object item); bool ContainsAllItems(ItemList<object> items); } }
