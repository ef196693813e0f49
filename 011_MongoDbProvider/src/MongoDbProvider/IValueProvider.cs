namespace MongoDbProvider { internal interface IValueProvider { BigNumberDigits GetValue(); } }
