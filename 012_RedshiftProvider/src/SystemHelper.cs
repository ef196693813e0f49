/*
 * Two static helpers: a millisecond count taken from the current UTC clock, and a pass-through to
 * Array.Copy.
 */
using System;
namespace RedshiftProvider {
using System;

internal sealed class SystemHelper {

  internal static long GetUnixTimeMillis() {
    // Subtracts a fixed tick offset, then divides by 10,000 ticks per millisecond.
    return
      (DateTime.UtcNow.Ticks - 621355968000000000L ) / 10000L;
  }

  internal static void CopyArray(Array source, int sourceIndex, Array destination , int destinationIndex ,
                 int length) {
    System.Array.Copy( source, sourceIndex, destination, destinationIndex, length );
  }
}
}
