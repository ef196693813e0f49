/*
 * Converts between DateTime ticks and milliseconds counted from the Unix epoch. The outbound value
 * is converted from local time to UTC, and the inbound value from UTC back to local; epochMillis
 * is set once by the static constructor.
 */
using System;
namespace RedshiftProvider {
using System;

internal sealed class UnixTimeConverter {

  public static long ToUnixMilliseconds(long ticks) {
    DateTime time = new DateTime( ticks );
    // A tick value of unspecified kind is treated as local time here.
    time = time.ToUniversalTime();
    long millis =
      time.Ticks / 10000L - epochMillis;
    return millis;
  }

  public static long FromUnixMilliseconds(long millis) {
    DateTime time =
      new DateTime(( millis + epochMillis ) * 10000L );
    time = time.ToLocalTime();
    long ticks = time.Ticks;
    return ticks;
  }

  private static long epochMillis;

  static UnixTimeConverter() {
    DateTime unixEpoch = new DateTime( 1970, 1, 1 );
    DateTime baseDate = new DateTime( 1, 1, 1);
    TimeSpan baseSpan = (unixEpoch - baseDate );
    epochMillis = baseSpan.Ticks / 10000;
  }
}
}
