namespace MongoDbProvider { internal interface IFormulaSink { void SetName(string name); void Submit(RequestState state, bool flag); FormulaResult Evaluate(RequestState state); } }
