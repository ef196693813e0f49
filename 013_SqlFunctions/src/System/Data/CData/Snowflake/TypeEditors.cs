/*
 * Supplies design-time support for editing connection settings in a property grid, plus a license
 * context. SnowflakeConnectionStringBuilderConverter passes strings through and offers a drop-down
 * list taken from a property's CandidateValueAttribute.
 * SnowflakeConnectionStringBuilderPropertySorter orders properties in a fixed sequence unless the
 * grid is sorted alphabetically, and FileSelector and FolderSelector open modal pickers.
 * EmbeddedLicenseContext builds a license map once, from an embedded .licenses resource or the
 * application domain's license file. After that it answers every key request from that map by
 * assembly-qualified type name.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Reflection;
using System.Windows.Forms.Design;

namespace System.Data.CData.Snowflake {
  public class SnowflakeConnectionStringBuilderConverter : TypeConverter
  {
    /// <summary>
    /// Reports every conversion as possible, even though the conversions below only pass a string
    /// through.
    /// </summary>
    public override bool CanConvertTo(ITypeDescriptorContext context,
      System.Type destType) {
      return true;
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context,
      System.Type srcType) {
      return true;
    }

    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value,
      System.Type destType) {
      // A non-string value yields null rather than an exception; for example, converting the int
      // 42 gives null.
      return value as String;
    }

    public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
      return value as String;
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
      return true;
    }

    /// <summary>
    /// The candidate list is split on commas with no trimming, so "A,B,C" gives three entries,
    /// while "A, B" gives "A" and " B" with a leading space.
    /// </summary>
    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
      CandidateValueAttribute attr = (CandidateValueAttribute)context.PropertyDescriptor.Attributes[typeof(CandidateValueAttribute)];
      if (attr != null) {
        String csvValue = attr.Value;
        return new StandardValuesCollection(csvValue.Split(','));
      }
      // Without the attribute, the base implementation decides the standard values.
      return base.GetStandardValues(context);
    }
  }

  public class SnowflakeConnectionStringBuilderPropertySorter : System.ComponentModel.ExpandableObjectConverter {
    public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
      return true;
    }

    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
      PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(value, attributes);

      // The editor service is used only when it is itself a Control sitting inside a PropertyGrid;
      // otherwise the code falls through to the fixed order.
      System.Windows.Forms.Control ctrl = context.GetService(typeof(IWindowsFormsEditorService)) as System.Windows.Forms.Control;
      if (ctrl != null && ctrl.Parent is System.Windows.Forms.PropertyGrid) {
        if (((System.Windows.Forms.PropertyGrid)ctrl.Parent).PropertySort == System.Windows.Forms.PropertySort.Alphabetical) {
          // In alphabetical mode the unsorted collection is returned, and the grid applies its own
          // alphabetical order.
          return pdc;
        }
      }
      // PropertyDescriptorCollection.Sort puts the listed names first, in this order, and the rest
      // after them by the default sort. Names with no matching property are ignored, so a new
      // setting needs its name added here to control its position.
      return pdc.Sort(new string[] {
        "Url", 
        "Database", 
        "Schema", 
        "Warehouse", 
        "Account", 
        "AuthScheme", 
        "User", 
        "Password", 
        "MFAPasscode", 
        "PrivateKey", 
        "PrivateKeyPassword", 
        "PrivateKeyType", 
        "AutoCache", 
        "CacheConnection", 
        "CacheLocation", 
        "CacheMetadata", 
        "CacheProvider", 
        "CacheTolerance", 
        "Offline", 
        "SupportEnhancedSQL", 
        "FirewallType", 
        "FirewallServer", 
        "FirewallUser", 
        "FirewallPassword", 
        "FirewallPort", 
        "Logfile", 
        "MaxLogFileSize", 
        "Verbosity", 
        "IgnoreCase", 
        "AsyncQueryTimeout", 
        "ConnectionLifeTime", 
        "MaxRows", 
        "MergeInsert", 
        "Other", 
        "ParallelLevel", 
        "PoolIdleTimeout", 
        "PoolMaxSize", 
        "PoolMinSize", 
        "PoolWaitTime", 
        "PseudoColumns", 
        "QueryPassthrough", 
        "Readonly", 
        "RoleName", 
        "RTK", 
        "SSLServerCert", 
        "Timeout", 
        "UseConnectionPooling", 
        "ProxyAutoDetect", 
        "ProxyServer", 
        "ProxyAuthScheme", 
        "ProxyUser", 
        "ProxyPassword", 
        "ProxyPort", 
        "ProxySSLType", 
        "ProxyExceptions", 
        "Location", 
        "Tables", 
        "Views",
        "SSOIDP"
      });
    }
  }

  public class FileSelector : UITypeEditor {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }

    public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
      System.Windows.Forms.OpenFileDialog fd = new System.Windows.Forms.OpenFileDialog();
      // Turning off the existence check lets the user type the name of a file that does not exist
      // yet.
      fd.CheckFileExists = false;
      System.Windows.Forms.DialogResult result = fd.ShowDialog();
      if (result == System.Windows.Forms.DialogResult.OK) {
        return fd.FileName;
      }
      else {
        // Cancel, or any other dialog result, keeps the current value unchanged.
        return value;
      }
    }
  }

  public class FolderSelector : UITypeEditor {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }

    public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
      System.Windows.Forms.FolderBrowserDialog fd = new System.Windows.Forms.FolderBrowserDialog();
      System.Windows.Forms.DialogResult result = fd.ShowDialog();
      if (result == System.Windows.Forms.DialogResult.OK) {
        return fd.SelectedPath;
      }
      else {
        // As with FileSelector, cancelling returns the value that was passed in.
        return value;
      }
    }
  }

  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  public sealed class CandidateValueAttribute : Attribute {
    /// <summary>
    /// Holds the comma-separated candidate list that
    /// SnowflakeConnectionStringBuilderConverter.GetStandardValues splits into drop-down entries.
    /// </summary>
    private string _value;
    public string Value {
      get { return _value; }
    }
    public CandidateValueAttribute(string value) {
      _value = value;
    }
  }

  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  public sealed class MyBrowsableAttribute : Attribute {
    /// <summary>
    /// Can be set only through the NamedInt named argument, for example [MyBrowsable(NamedInt =
    /// 1)], since the constructor takes no parameters.
    /// </summary>
    int namedInt;
    public MyBrowsableAttribute() { }
    public int NamedInt {
      get { return namedInt; }
      set { namedInt = value; }
    }
  }
}

namespace SqlFunctions {
    internal sealed class EmbeddedLicenseContext : LicenseContext {
      /// <summary>
      /// Stays null until the first search finishes, and is then assigned either by
      /// DeserializeLicenses or by the empty-table fallback.
      /// </summary>
      internal System.Collections.Hashtable LicenseMap;
      /// <summary>
      /// Only a null assembly triggers a search. If the first call passes a non-null assembly, no
      /// branch loads anything, the map is set to an empty table, and every later call returns
      /// null.
      /// </summary>
      public override string GetSavedLicenseKey(Type type, System.Reflection.Assembly assembly) {
        if (LicenseMap == null) {
          System.Uri source = null;
          if (assembly == null) {
            String licenseFile = AppDomain.CurrentDomain.SetupInformation.LicenseFile;
            // The assertion covers only the ApplicationBase read and is reverted in finally, even
            // if that read throws.
            new System.Security.Permissions.FileIOPermission(System.Security.Permissions.PermissionState.Unrestricted).Assert();
            String appBase;
            try {
                appBase = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            }
            finally {
                System.Security.CodeAccessPermission.RevertAssert();
            }
            // Both parts are needed: if either is null, source stays null and the search moves to
            // the entry or loaded assemblies.
            if (licenseFile != null && appBase != null)
              source = new System.Uri(new System.Uri(appBase), licenseFile);
          }
          if (source == null && assembly == null) {
            // When there is no entry assembly, loaded assemblies are scanned and the first one
            // carrying a matching resource ends the loop. This holds even if that resource's array
            // names a different assembly and so loads nothing.
            assembly = System.Reflection.Assembly.GetEntryAssembly();
            if (assembly == null) {
              //find the first loaded assembly that carries a .licenses resource
              System.Reflection.Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
              foreach (System.Reflection.Assembly asm in assemblies) {
                // Assemblies built at run time are skipped before EscapedCodeBase is read.
                if (asm is System.Reflection.Emit.AssemblyBuilder)
                  continue;
                string path = new System.Uri(asm.EscapedCodeBase, true).LocalPath;
                // The resource name is the file name plus .licenses, so App.exe gives
                // App.exe.licenses, and the stored array must carry the upper-cased APP.EXE as its
                // first element.
                string lpath = new System.IO.FileInfo(path).Name;
                System.IO.Stream stream = asm.GetManifestResourceStream(lpath + ".licenses");
                //couldnt match the resource name exactly, try a case-insensitive match
                if (stream == null) {
                  stream = GetManifestResourceStream(asm, lpath + ".licenses");
                }
                if (stream != null) {
                  //load the licenses . . . 
                  DeserializeLicenses(stream, lpath.ToUpper(System.Globalization.CultureInfo.InvariantCulture), this);
                  break;
                }
              }
            }
            else
            {
              // assembly to search for is the entry assembly
              string path = new System.Uri(assembly.EscapedCodeBase, true).LocalPath;
              string lpath = new System.IO.FileInfo(path).Name;
              string resourceName = lpath + ".licenses";
              // Uses the same exact-then-case-insensitive lookup as GetManifestResourceStream,
              // written inline for the entry assembly.
              System.IO.Stream stream = assembly.GetManifestResourceStream(resourceName);
              if (stream == null) {
                string realname = null;
                System.Globalization.CompareInfo cmp = System.Globalization.CultureInfo.InvariantCulture.CompareInfo;
                foreach (string name in assembly.GetManifestResourceNames())
                  if (cmp.Compare(name, resourceName, System.Globalization.CompareOptions.IgnoreCase) == 0) {
                    realname = name;
                    break;
                  }
                if (realname != null)
                  stream = assembly.GetManifestResourceStream(realname);
              }
              if (stream != null) {
                DeserializeLicenses(stream, lpath.ToUpper(System.Globalization.CultureInfo.InvariantCulture), this);
              }
            }
          }
          // Runs only when the license file location was resolved. The name checked is the last
          // URI segment cut at its final dot, so App.exe.licenses yields APP.EXE.
          if (source != null && LicenseMap == null) {
            System.IO.Stream stream = GetUrlStream(source);
            if (stream != null) {
              string[] segments = source.Segments;
              string lastsegment = segments[segments.Length - 1];
              string asname = lastsegment.Substring(0, lastsegment.LastIndexOf("."));
              DeserializeLicenses(stream, asname.ToUpper(System.Globalization.CultureInfo.InvariantCulture), this);
            }
          }
          // An empty table marks the search as done, so a failed search is not repeated on later
          // calls.
          if (LicenseMap == null)
            LicenseMap = new System.Collections.Hashtable();
        }
        // Hashtable returns null for a missing key, so a type with no entry gets a null key rather
        // than an exception.
        return (string)LicenseMap[type.AssemblyQualifiedName];
      }

      /// <summary>
      /// Returns the first resource whose name matches case-insensitively under the invariant
      /// culture. With no match, the original name is used; from the call site above, where the
      /// exact name already failed, that gives null.
      /// </summary>
      System.IO.Stream GetManifestResourceStream(System.Reflection.Assembly Asm, string ResName) {
        System.Globalization.CompareInfo cmp = System.Globalization.CultureInfo.InvariantCulture.CompareInfo;
        foreach (string name in Asm.GetManifestResourceNames()) {
          if (cmp.Compare(name, ResName, System.Globalization.CompareOptions.IgnoreCase) == 0) {
            ResName = name;
            break;
          }
        }
        return Asm.GetManifestResourceStream(ResName);
      }

      internal void DeserializeLicenses(System.IO.Stream stm, string asname, EmbeddedLicenseContext that) {
        // Type resolution goes through LicenseTypeBinder, and any other type throws
        // SerializationException. That exception escapes to GetSavedLicenseKey's caller and leaves
        // the map null, so the next call searches again.
        System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        formatter.Binder = new LicenseTypeBinder();
        // Both the permit-only and the assert are reverted in the finally block, in reverse order
        // of setting.
        new System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter).PermitOnly();
        new System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter).Assert();
        Object o;
        try {
            o = (formatter.Deserialize(stm));
        }
        finally {
            System.Security.CodeAccessPermission.RevertAssert();
            System.Security.CodeAccessPermission.RevertPermitOnly();
        }
        if (o is Object[]) {
          Object[] ar = (object[])o;
          // The payload must be an object array whose first element equals the expected
          // upper-cased name; its second element is then cast to Hashtable. A name mismatch leaves
          // the map untouched.
          if ((ar[0] is String) && ((string)ar[0] == asname)) {
            that.LicenseMap = (System.Collections.Hashtable)ar[1];
          }
        }
      }

      static System.IO.Stream GetUrlStream(System.Uri source)
        {
            System.IO.Stream stm = null;
            System.Security.PermissionSet permitNetworkAccess = new System.Security.PermissionSet(System.Security.Permissions.PermissionState.Unrestricted);
            permitNetworkAccess.Assert();
            try
            {
                // WebClient opens the source URI, and any exception is swallowed so null comes
                // back. A missing license file therefore just leads to the empty-table fallback.
                stm = new System.Net.WebClient().OpenRead(source.ToString());
            }
            catch (System.Exception) { }
            finally
            {
                System.Security.CodeAccessPermission.RevertAssert();
            }
            return stm;
        }

      sealed class LicenseTypeBinder : System.Runtime.Serialization.SerializationBinder {
        static readonly string[] allowedTypes = {
          "System.Object[]",
          "System.String",
          "System.Collections.Hashtable",
          "System.Collections.Comparer",
          "System.Collections.CaseInsensitiveComparer",
          "System.Collections.CaseInsensitiveHashCodeProvider",
          "System.Globalization.CompareInfo",
          "System.Globalization.CultureInfo"
        };

        /// <summary>
        /// Both checks are ordinal and exact: the assembly name must begin with mscorlib, and the
        /// type name must appear in allowedTypes. For example, System.String from mscorlib is
        /// bound, while System.Collections.ArrayList is rejected.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName) {
          if (assemblyName != null && assemblyName.StartsWith("mscorlib,", StringComparison.Ordinal)
              && Array.IndexOf(allowedTypes, typeName) >= 0)
            return Type.GetType(typeName + ", " + assemblyName);
          throw new System.Runtime.Serialization.SerializationException("Unexpected type in license data: " + typeName);
        }
      }
    }
}
