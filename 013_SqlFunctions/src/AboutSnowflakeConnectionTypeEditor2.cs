/*
 * Design-time type editor: OpenAboutPage takes a number and a text from LegacyLicenseSource.L,
 * ignoring any exception, adds the host id, starts a process for an about-page address built from
 * them and returns a fixed product string. GetEditStyle asks for a modal editor only when a
 * context with an instance exists.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SqlFunctions {
  [ComVisible(false)]
  public class AboutSnowflakeConnectionTypeEditor2 : System.Drawing.Design.UITypeEditor {
    public Object OpenAboutPage(int mode, ITypeDescriptorContext context, IServiceProvider provider, Object value) {
      int cs = 0;
      string msg = null;

      try {
        msg = LegacyLicenseSource.L(mode, null, ref cs, ref msg, false);
      } catch(Exception) {}

      // The letter is offset from 'A', so cs 0 gives 'A' and cs 2 gives 'C'.
      char cc = (char)((int)'A' + cs);
      string url = "http://www.vendor.example/about/?prod=OWN19A";
        url += "&code=" + cc + "&bld=7207&nodeid=" + LicenseValidator.GetHostId() + "&sno=" + msg;
      System.Diagnostics.Process.Start(url);
      
      return "CData ADO.NET Provider for Snowflake 2019 [Build 7207]";
    }

    public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      if ((context != null) && (context.Instance != null))
      {
        return System.Drawing.Design.UITypeEditorEditStyle.Modal;
      } else {
        return base.GetEditStyle(context);
      }
    }

  }
}
