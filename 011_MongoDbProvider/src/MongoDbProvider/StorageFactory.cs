using EvdeFen.Sql;

using System;

namespace MongoDbProvider
{
    /// <summary>
    /// Factory class for creation of FileStorage Object
    /// </summary>
    internal sealed class StorageFactory
    {
        public IKeyValueStore CreateStorage(IDataConnection a, String b) {
            IKeyValueStore d;
            if (StringUtil.IsEmpty(b)) {
                d = null;
            }
            else if (b.StartsWith("memory://")) {
                d = CloudStorageFactory.T(b);
            }
            else if (S3Storage.IsS3Path(b)) {
                d = S3Storage.Create(a, b);
            }
            else {
                FileTokenStore oAuthStorage = new FileTokenStore();
                String location = a.GetConnectionProperty("OAuthSettingsLocation");
                if (!StringUtil.IsEmpty(location)) {
                    oAuthStorage.RememberValue("oauth", StringUtil.HU(location));
                }
                String credlocation = a.GetConnectionProperty("credentialslocation");
                if (!StringUtil.IsEmpty(credlocation)) {
                    oAuthStorage.RememberValue("credentials", StringUtil.HU(credlocation));
                }
                // The array is read as pairs: an even index names the stored value and the next
                // one names the connection property to read, so ["a","PropA"] stores PropA's value
                // under a.
                String[] options = ((MongoDbConnection2)a).GetStringArrayOption(DbOptions.CustomTokenStores);
                if (options != null) {
                    for (int i = 0; i < options.Length; i += 2) {
                        String optionValue = a.GetConnectionProperty(options[i + 1]);
                        if (!StringUtil.IsEmpty(optionValue)) {
                            oAuthStorage.RememberValue(options[i], StringUtil.HU(optionValue));
                        }
                    }
                }
                d = oAuthStorage;
            }
            IKeyValueStore c = d;
            return c;
        }
    }
}
