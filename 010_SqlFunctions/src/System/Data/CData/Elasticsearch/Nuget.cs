/*
 * Runs a license check and, if validation throws, shows an OK/Cancel dialog; choosing OK opens a
 * browser at a licensing page with diagnostic query parameters.
 */
using System;

using SqlFunctions;

namespace System.Data.CData.Elasticsearch
{
	[System.Runtime.InteropServices.ComVisible(false)]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	[System.ComponentModel.Browsable(false)]
	public class Nuget {
		public static void CheckNugetLicense(String plat) {
			string title = "CData ADO.NET Provider for Elasticsearch 2020";
			int code = 0;
			string sno = null;
			try {
				LicenseValidator.GetLicenseMessageWithFlag(0, null, ref code, ref sno, false);
			} catch(Exception) {
				// The code that the validator sets by reference becomes a letter, 0 giving A and 2
				// giving C; it is used in both the message and the query string.
				char codechar = (char) ('A' + code);
				string message = "A valid license must be installed before using this product. Click OK below to visit our site and obtain trial keys. [Code {0}: NodeId: {1}]";
				if (System.Windows.Forms.MessageBox.Show(string.Format(message, codechar, LicenseKeyCodec.GetNodeId()), title, System.Windows.Forms.MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.OK) {
					var url = "http://www.licensing.example/lic/?prod=EERFA";
					// The platform parameter is added only when plat is non-empty.
					if (! string.IsNullOrEmpty(plat))
					    url += "&a=" + plat;
					url += "&code=" + codechar + "&bld=7696&nodeid=" + LicenseKeyCodec.GetNodeId() + "&sno=" + sno;
					System.Diagnostics.Process.Start(url);
				}
			}
		}
	}
}
