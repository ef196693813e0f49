/*
 * Returns Math.PI as a double and reads no argument values.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
 internal class PiFunction : ArgumentCheckedFunctionBase
 {
  public PiFunction() : base("PI", 8, 0, 0)
  {
  }

  public override object Evaluate(object[] args)
  {
   ValidateArgs(args);

   object o = Math.PI;
   return o;
  }
 }
}
