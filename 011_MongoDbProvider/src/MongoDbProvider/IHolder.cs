namespace MongoDbProvider { public interface IHolder { object GetValue(); bool HasValue(); } }
