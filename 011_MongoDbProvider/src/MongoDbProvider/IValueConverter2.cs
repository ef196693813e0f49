namespace MongoDbProvider { internal interface IValueConverter2 { object Convert(object value, QueryOptions2 options); } }
