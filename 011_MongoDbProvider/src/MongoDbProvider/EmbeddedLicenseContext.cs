using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using System.Security.Permissions;

namespace MongoDbProvider {
  internal sealed class EmbeddedLicenseContext : LicenseContext {
    /// <summary>
    /// Cache of assembly-qualified type name to key; null means not yet loaded, and it is never
    /// reset once set.
    /// </summary>
    internal Hashtable licenses;

    /// <summary>
    /// With a non-null resourceAssembly none of the sources below is searched, so the cache becomes
    /// an empty table and every lookup returns null.
    /// </summary>
    public override string GetSavedLicenseKey(Type type, Assembly resourceAssembly) {
      if (licenses == null) {
        Uri licenseFile = null;
        if (resourceAssembly == null) {
          string rawFile = AppDomain.CurrentDomain.SetupInformation.LicenseFile;
          string appBase;
          // Reading ApplicationBase is done under an asserted file permission, reverted in finally
          // so the assert cannot outlive this read.
          FileIOPermission permission = new FileIOPermission(PermissionState.Unrestricted);
          permission.Assert();
          try {
            appBase = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
          } finally {
            CodeAccessPermission.RevertAssert();
          }
          if (rawFile != null && appBase != null) {
            licenseFile = new Uri(new Uri(appBase), rawFile);
          }
        }
        if (licenseFile == null && resourceAssembly == null) {
          resourceAssembly = Assembly.GetEntryAssembly();
          if (resourceAssembly == null) {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
              // Dynamic assemblies are skipped because they have no code base to derive a file
              // name from.
              if (assembly is AssemblyBuilder) {
                continue;
              }
              string fileName = new Uri(assembly.EscapedCodeBase, true).LocalPath;
              fileName = new FileInfo(fileName).Name;
              Stream stream = assembly.GetManifestResourceStream(fileName + ".licenses");
              if (stream == null) {
                stream = FindManifestResource(assembly, fileName + ".licenses");
              }
              if (stream != null) {
                LoadLicenses(stream, fileName.ToUpper(CultureInfo.InvariantCulture), this);
                // The scan stops at the first assembly with a matching resource, even if its key
                // check fails and licenses stays null.
                break;
              }
            }
          } else {
            string fileName = new Uri(resourceAssembly.EscapedCodeBase, true).LocalPath;
            fileName = new FileInfo(fileName).Name;
            string resourceName = fileName + ".licenses";
            Stream stream = resourceAssembly.GetManifestResourceStream(resourceName);
            if (stream == null) {
              // Same case-insensitive fallback as FindManifestResource, done inline.
              string foundName = null;
              CompareInfo comparer = CultureInfo.InvariantCulture.CompareInfo;
              foreach (string name in resourceAssembly.GetManifestResourceNames()) {
                if (comparer.Compare(name, resourceName, CompareOptions.IgnoreCase) == 0) {
                  foundName = name;
                  break;
                }
              }
              if (foundName != null) {
                stream = resourceAssembly.GetManifestResourceStream(foundName);
              }
            }
            if (stream != null) {
              LoadLicenses(stream, fileName.ToUpper(CultureInfo.InvariantCulture), this);
            }
          }
        }
        if (licenseFile != null && licenses == null) {
          Stream stream = OpenLicenseFile(licenseFile);
          if (stream != null) {
            // The key is the last path segment without its extension, so ".../MyApp.licenses"
            // gives "MYAPP".
            string[] segments = licenseFile.Segments;
            string lastSegment = segments[segments.Length - 1];
            string key = lastSegment.Substring(0, lastSegment.LastIndexOf("."));
            LoadLicenses(stream, key.ToUpper(CultureInfo.InvariantCulture), this);
          }
        }
        if (licenses == null) {
          // An empty table marks the search as done, so later calls skip it and the lookup yields
          // null.
          licenses = new Hashtable();
        }
      }
      // The Hashtable indexer returns null for an unknown type name, which the cast passes through
      // as a null key.
      return (string)licenses[type.AssemblyQualifiedName];
    }

    /// <summary>
    /// Returns the stream for the first resource whose name matches case-insensitively; with no
    /// match the name is left unchanged and the exact lookup is retried.
    /// </summary>
    private Stream FindManifestResource(Assembly assembly, string name) {
      CompareInfo comparer = CultureInfo.InvariantCulture.CompareInfo;
      foreach (string resourceName in assembly.GetManifestResourceNames()) {
        if (comparer.Compare(resourceName, name, CompareOptions.IgnoreCase) == 0) {
          name = resourceName;
          break;
        }
      }
      return assembly.GetManifestResourceStream(name);
    }

    internal void LoadLicenses(Stream stream, string cryptoKey, EmbeddedLicenseContext context) {
      IFormatter formatter = new BinaryFormatter();
      formatter.Binder = new LicenseDataBinder();
      // PermitOnly narrows the stack walk to the serialization permission and Assert grants it;
      // the finally undoes both in reverse order.
      new SecurityPermission(SecurityPermissionFlag.SerializationFormatter).PermitOnly();
      new SecurityPermission(SecurityPermissionFlag.SerializationFormatter).Assert();
      object data;
      try {
        data = formatter.Deserialize(stream);
      } finally {
        CodeAccessPermission.RevertAssert();
        CodeAccessPermission.RevertPermitOnly();
      }
      // Expected data is an array of [key string, Hashtable]; on any mismatch the context's table
      // is left untouched.
      if (data is object[]) {
        object[] values = (object[])data;
        if (values[0] is string && (string)values[0] == cryptoKey) {
          context.licenses = (Hashtable)values[1];
        }
      }
    }

    /// <summary>
    /// Opens the URI through WebClient under an unrestricted assert; any failure is swallowed and
    /// yields null, which the caller treats as no file.
    /// </summary>
    private static Stream OpenLicenseFile(Uri licenseFile) {
      Stream stream = null;
      PermissionSet permissions = new PermissionSet(PermissionState.Unrestricted);
      permissions.Assert();
      try {
        try {
          stream = new WebClient().OpenRead(licenseFile.ToString());
        } catch (Exception) {
        }
      } finally {
        CodeAccessPermission.RevertAssert();
      }
      return stream;
    }

    /// <summary>
    /// Type.GetType with throwOnError false gives null for an unresolvable name, which fails the
    /// check and throws like any other type.
    /// </summary>
    private sealed class LicenseDataBinder : SerializationBinder {
      public override Type BindToType(string assemblyName, string typeName) {
        Type type = Type.GetType(typeName + ", " + assemblyName, false);
        if (type == typeof(Hashtable) || type == typeof(object[]) || type == typeof(string)) {
          return type;
        }
        throw new SerializationException("Unexpected type in license data: " + typeName);
      }
    }
  }
}
