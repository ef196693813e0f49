/*
 * Defines a struct named after the Win32 CERT_EXTENSION, holding an object identifier pointer, a
 * critical flag and a CRYPT_BLOB value.
 */
using RedshiftProvider;
using nsoftware.Sys;
using nsoftware.Sys.Internal.Public;

using EvdeFen.Sql;

using System.Data.CData.Redshift;
using System.ComponentModel;

using Microsoft.Win32;

namespace nsoftware.Sys.Internal.Public {
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct CERT_EXTENSION
  {
    public unsafe byte* pszObjId;
    public bool fCritical;
    public CRYPT_BLOB Value;
  }
}
