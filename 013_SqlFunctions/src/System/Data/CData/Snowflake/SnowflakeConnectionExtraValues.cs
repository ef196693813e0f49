/*
 * Issues licenses for Snowflake connections and adapts a schema definition for value lookup. At
 * runtime, a key saved in the license context becomes the license and is stored on the connection.
 * Otherwise a key is fetched from whichever source is available and saved in the context for later
 * runtime calls. The schema wrapper forwards listing and lookup to its definition.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using SqlFunctions;
namespace System.Data.CData.Snowflake {
internal sealed class SnowflakeConnectionExtraValues : LicenseProvider {
public override global::System.ComponentModel.License GetLicense(global::System.ComponentModel.LicenseContext context, global::System.Type type, global::System.Object instance, bool allowExceptions) {
  int err=0;
  KeyLicense runTimeLicense = (KeyLicense) null;
  string licenseKey;
  if(null == context)
    return null;
  if(context.UsageMode == LicenseUsageMode.Runtime) {
    licenseKey = context.GetSavedLicenseKey(type, (Assembly)null);
    if(licenseKey != null) {
      // The key gets a trailing zero character before it is encoded with the system default
      // encoding.
      runTimeLicense = (KeyLicense) new KeyLicense(Encoding.Default.GetBytes(licenseKey + "\0"));
      SnowflakeConnection connection = (SnowflakeConnection) instance;
      connection.RuntimeLicense = licenseKey;
    }
    if(runTimeLicense != null) {
      return runTimeLicense;
    }
  }
  if(runTimeLicense == null) {
    licenseKey = null;
    try {
      // Any exception is swallowed, which leaves the key null, so nothing is saved.
      if(LicenseSource.IsLicenseSourceAvailable())licenseKey = LicenseSource.GetLicenseKey(1, type, ref err);else	licenseKey = LegacyLicenseSource.GetLicenseKey(1, type, ref err);
    } catch(Exception) {
    }
    if(licenseKey != null) {
      context.SetSavedLicenseKey(type, licenseKey);
    }
  }
  // Reached at design time or when no key was saved; a key found above is saved, not placed in
  // this license.
  return (KeyLicense) new KeyLicense((byte[]) null);
}
}
[ComVisible(false)]
public class AboutSnowflakeConnectionTypeEditor : AboutSnowflakeConnectionTypeEditor2 {
public override global::System.Object EditValue(global::System.ComponentModel.ITypeDescriptorContext context, global::System.IServiceProvider provider, global::System.Object value) {
  return (object) OpenAboutPage(0, context, provider, value);
}
}
}
namespace SqlFunctions {
internal class SchemaWrapper : IDefaultProvider {
public SchemaWrapper(System.Data.CData.Snowflake.ISchemaDefinition schemaDefinition) {
definition = schemaDefinition;
}
private System.Data.CData.Snowflake.ISchemaDefinition definition;
public ItemList<string> GetValues() {
// With no definition, values come back as an empty list and a single lookup as null.
if(definition == null)
  return new ItemList<string>();
return (ItemList<string>) definition.ListSchemas();
}
public string GetValue(string schemaName) {
if(definition == null)
  return null;
return definition.GetSchema(schemaName);
}
}
}
