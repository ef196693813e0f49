/*
 * Localize takes a name and a default value string and returns a string.
 */
using System;

namespace SqlFunctions {
  internal interface ITextTransform {
    String Localize(String name, String defValue);
  }
}
