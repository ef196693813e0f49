/*
 * Appends or inserts text at an integer index.
 */
using System;
namespace SqlFunctions {
  internal interface ITextAppender {
    void Append(int index, String text);
    void Insert(int index, String text);
  }
}
