/*
 * Returns a double in [0, 1) from a Random created on each call. An argument is used as the seed,
 * so equal seeds give equal values. Without one, the seed comes from the current Unix time in
 * milliseconds.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
 internal class RandFunction : ArgumentCheckedFunctionBase
 {
  public RandFunction() : base("RAND", 8, 0, 1)
  {
  }

  public override object Evaluate(object[] args)
  {
   ValidateArgs(args);

   if (args.Length == 0)
   {
    return NextRandom();
   }

   int seed = ValueConverter.ToInt(args[0], 0);
   return NextRandom(seed);
  }

  private double NextRandom()
  {
   return NextRandom(SystemUtil.GetUnixTimeMilliseconds());
  }

  private double NextRandom(long seed)
  {
   Random random = new Random((int)seed);
   return random.NextDouble();
  }
 }
}
