/*
 * A registry of functions and variables. It registers a function by method name and library
 * location, and resets one. Three InvokeFunction overloads return a string from string arrays or a
 * ResultRow of parameters. It gets or sets a ResultRow variable by name.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface IVariableStore {
    void Reset(string functionName);
    void RegisterFunction(string functionName, string methodName, string libraryLocation);
    string InvokeFunction(string name, string[] parameterNames, string[] parameterValues);
    string InvokeFunction(string functionName, string parameter, string[] parameterNames);
    string InvokeFunction(String name, ResultRow parameters, String[] names);
    ResultRow GetVariable(string functionName);
    void SetVariable(string functionName, ResultRow result);
  }
}
