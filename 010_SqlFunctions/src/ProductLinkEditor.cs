/*
 * A design-time type editor that opens a product page built from the license status and node id,
 * and edits modally when the context has an instance.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace SqlFunctions {
  [ComVisible(false)]
  public class ProductLinkEditor : UITypeEditor {
    public object OpenProductPage(int productId, ITypeDescriptorContext context, IServiceProvider provider, object value) {
      int code = 0;
      string sno = null;
      try {
        // A failure here is ignored, leaving code at 0 and sno at null.
        sno = LicenseValidator.GetLicenseMessageWithFlag(productId, null, ref code, ref sno, false);
      } catch (Exception) {}

      // The code maps to a letter: 0 gives 'A' and 2 gives 'C'.
      char key = (char)(65 + code);

      string url = "http://www.vendor.example/about/?prod=EEN20A";
      url += "&code=" + key + "&bld=7696&nodeid=" + LicenseKeyCodec.NodeIdExport() + "&sno=" + sno;

      Process.Start(url);
      return "CData ADO.NET Provider for Elasticsearch 2020 [Build 7696]";
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      if (context != null && context.Instance != null)
        return UITypeEditorEditStyle.Modal;
      return base.GetEditStyle(context);
    }
  }

}
