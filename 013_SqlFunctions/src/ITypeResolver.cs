/*
 * Resolves a string to a System.Type, and to an object value.
 */
using System;

namespace SqlFunctions {
  internal interface ITypeResolver {
    System.Type GetType(string p);
    object GetValue(string p);
  }
}
