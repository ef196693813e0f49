/*
 * Extends IDataConnection with data access, services looked up by Type, two ValueConverter caches,
 * connection properties, options read through DbOptions, flags with a default, result settings,
 * query evaluation, and a function resolver chosen per SqlStatement.
 */
using System;

using EvdeFen.Sql;


namespace SqlFunctions {
  internal interface IConnectionExt : IDataConnection {
    IDataAccess GetDataAccess();
    object GetService(Type type);
    ValueConverter GetCache2();
    string GetConnectionProperty(String propertyName);
    IFunctionResolver GetFunctionResolver(SqlStatement statement);
    bool GetFlag(String name, bool value);
    String GetOption(DbOptions options, String name);
    bool GetOptionFlag(DbOptions options, bool jQDefault);
    ResultState GetSettings();
    IQueryEvaluation GetQueryEvaluation();
    ValueConverter GetCache();
    

  }
}
