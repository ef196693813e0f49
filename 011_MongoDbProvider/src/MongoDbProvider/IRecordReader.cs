namespace MongoDbProvider { internal interface IRecordReader { BigNumberDigits GetFirstValue(); BigNumberDigits GetSecondValue(); BigNumberDigits GetThirdValue(); } }
