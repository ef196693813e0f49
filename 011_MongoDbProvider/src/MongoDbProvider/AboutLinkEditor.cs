using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Diagnostics;
using System.Drawing.Design;
using System.Runtime.Versioning;
using System.Windows.Forms;
using System.Security;
using System.Net.Configuration;
#if WINDOWS_PHONE
#endif
#if !WINDOWS_PHONE
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Transactions;
#endif
namespace MongoDbProvider {
[ComVisible(false)]public class AboutLinkEditor : UITypeEditor
{
public object OpenAboutLink(int productId, ITypeDescriptorContext context, IServiceProvider provider, object value)
{
int code = 0;
string serial = null;
try
{
serial = LicenseChecker.GetLicenseMessageInfo(productId, null, ref code, ref serial, false);
}

catch (Exception)
{
}
char codeChar = (char)((code) + (65));
string url = "http://www.provider.example/about/?prod=DGN20A";
object result;
url = (string)((((((url + ("&code=")) + (codeChar)) + ("&bld=7524&nodeid=")) + (Helpers.L())) + ("&sno=")) + (serial));
Process.Start(url);
result = "CData ADO.NET Provider for MongoDB 2020 [Build 7524]";
return result;
}
public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
{
UITypeEditorEditStyle style;
{
bool hasInstance = context != null;
if (hasInstance)
{
hasInstance &= context.Instance != null;
}
if (hasInstance)
{
style = UITypeEditorEditStyle.Modal;
}
else
{
style = base.GetEditStyle(context);
}
}
return style;
}
};

}
