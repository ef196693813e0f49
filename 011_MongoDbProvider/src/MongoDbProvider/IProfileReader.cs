namespace MongoDbProvider { internal interface IProfileReader { ProfileData Read(); void Apply(RequestState state); } }
