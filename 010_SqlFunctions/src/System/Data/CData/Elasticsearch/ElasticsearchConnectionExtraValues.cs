/*
 * Plugs into .NET component licensing: at runtime a saved key becomes a NUL-terminated byte
 * license and is copied onto the ElasticsearchConnection, otherwise a key is fetched from
 * LicenseValidator and saved into the context before a license built from null is returned.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.CData;
using System.Data.Common;
using System.Security.Permissions;
using System.Windows.Forms;
using SqlFunctions;

namespace System.Data.CData.Elasticsearch {
	internal sealed class ElasticsearchConnectionExtraValues : LicenseProvider {

		public override License GetLicense(
			LicenseContext context,
			Type type,
			object instance,
			bool allowExceptions)  {
			int l = 0;
			EmbeddedLicense lic = null;
			string key = null;

			// A null context yields no license at all, not an empty one.
			if (context == null) {
				return null;
			}

			if (context.UsageMode == LicenseUsageMode.Runtime) {
        key = context.GetSavedLicenseKey(type, null);

        if (key != null) {
          lic = new EmbeddedLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
					// Throws InvalidCastException if instance is not an ElasticsearchConnection.
					ElasticsearchConnection conn = (ElasticsearchConnection)instance;

					conn.RuntimeLicense = key;
        }

        if (lic != null) {
				  return lic;
        }
			}

			if (lic == null) {
				key = null;

				try {
					key = LicenseValidator.GetLicenseMessage(1, type, ref l);
				}
				catch (Exception) {}

				if (key != null) {
				  context.SetSavedLicenseKey(type, key);
				}
			}

			return new EmbeddedLicense(null);
		}
	}

}
