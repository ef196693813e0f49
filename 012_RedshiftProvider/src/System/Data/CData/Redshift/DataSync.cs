/*
 * Reports product identifiers and a license status through caller-supplied string arrays, which
 * need at least two slots for GetPROD and three for CheckLicense.
 */
using System.Collections.Generic; using RedshiftProvider;
namespace System.Data.CData.Redshift
{
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  [System.Runtime.InteropServices.ComVisible(false)]
  public class DataSync
  {
    public static void GetPROD(string[] infos) { infos[0]= "FRPEA"; infos[1]= "7209"; }

    public static void CheckLicense(string[] infos) {int               actualLicFor=0 ; int[]     a = new int[1]; int  b = 0; infos[0]="1";
                                                     infos[1]="0"   ; infos[2]="";
                                                     // ReadLicenseDetails sets a[0] to -1, so infos[0]
                                                     // becomes "2", infos[1] becomes "-1" and infos[2] is
                                                     // empty.
                                                     infos[2] = LicenseGuard.ReadLicenseDetails(    15,typeof(RedshiftConnection),ref b,new string[1],a); actualLicFor = a[0]; infos[0] = (actualLicFor <= 0) ? "2" : "1";
                                                     infos[1]=""+actualLicFor;        }
  }
}
