/*
 * ByteLicense exposes a byte array as a License key string. CheckNugetLicense runs
 * LicenseKeyValidator.R and treats any exception as a missing license. It then shows a dialog with
 * a one-letter code and the machine node id, and opens a web page only when the user clicks OK.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using RedshiftProvider;

namespace RedshiftProvider
{
  sealed class ByteLicense : License
  {
    public byte[]   KeyBytes     ;
    public ByteLicense(byte[]   b)     { KeyBytes = b; }
    /// <summary>
    /// Returns an empty string when the bytes are null, otherwise converts the whole array through
    /// MachineIdentity.f.
    /// </summary>
    public override string        LicenseKey { get { return KeyBytes == null ? "" : MachineIdentity.f(KeyBytes,0,KeyBytes.Length); } }
    /// <summary>
    /// Drops the byte reference, so LicenseKey returns an empty string afterwards.
    /// </summary>
    public override void                  Dispose() { KeyBytes = null; }
  }
}

namespace System.Data.CData.Redshift
{
  [Browsable(false)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  [ComVisible     (false)]
  public class Nuget
  {
    public static void CheckNugetLicense(string   plat) {string              license_product= "CData ADO.NET Provider for Amazon Redshift 2019";
                                                          int                   lic_for= 0; string  serial      =null;                     try { LicenseKeyValidator.R(  0,null,ref lic_for, ref serial, false); } 
                                                                                                                                              catch (Exception) { char    lic_type    =(char)(  65+lic_for);
                                                                                                                                             string               message     ="A valid license must be installed before using this product. Click OK below to visit our site and obtain trial keys. [Code {0}: NodeId: {1}]";

                                                          if (MessageBox.Show(string.Format(message,lic_type,MachineIdentity.w()),license_product,MessageBoxButtons.OKCancel) == DialogResult.OK)
                                                          { string licensePage= "http://www.cdata.com/lic/?prod=FRREA"; if (!string.IsNullOrEmpty(plat)) licensePage += "&a="+plat; licensePage += "&code="+lic_type+"&bld=7209&nodeid="+ MachineIdentity.w()  + "&sno=" + serial;
                                                            Process.Start(licensePage); }
                                                                                                                                            }
    }
  }
}
