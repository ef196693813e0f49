/*
 * Defines a fixed-layout struct named after the Win32 CryptoAPI BLOBHEADER, with type, version,
 * reserved and key algorithm fields.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

using RedshiftProvider;
using nsoftware.Sys;
using nsoftware.Sys.Internal.Public;

using EvdeFen.Sql;

using System.Data.CData.Redshift;

using System.Net.NetworkInformation;
#pragma warning disable 1418

namespace nsoftware.Sys.Internal.Public {
  /// <summary>
  /// Sequential layout keeps the declared order, and 1+1+2+4 bytes make an 8-byte struct with no
  /// padding.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct BLOBHEADER
  {
    internal byte bType;
    internal byte bVersion;
    internal short reserved;
    internal int aiKeyAlg;
  }
}
