/*
 * Reads an AWS-style INI credentials or config file into named profiles, each a small table of
 * settings under this component's own names. The constructor loads the file immediately and throws
 * when the file does not exist. Each non-empty section becomes a ProfileSection that holds only
 * the recognised keys, renamed through a static mapping. It also gets a UseEC2Roles flag when the
 * section names the EC2 instance metadata as its credential source. GetProfiles exposes the result
 * keyed by section name.
 */
using System;
using System.IO;

namespace SqlFunctions
{
    internal class ProfileConfigReader
    {
        private readonly string configFilePath;

        private readonly TypedHashtable<string, ProfileSection> profiles = new TypedHashtable<string, ProfileSection>();

        /// <summary>
        /// Maps file key names to setting names; for example, aws_access_key_id becomes AccessKey.
        /// Keys not listed here are dropped, apart from credential_source.
        /// </summary>
        private static TypedHashtable<string, string> keyMappings = new TypedHashtable<string, string>();

        /// <summary>
        /// Write time of the file at load; it keeps its default value when reading it throws an
        /// IOException.
        /// </summary>
        private long lastModified;

        static ProfileConfigReader()
        {
            keyMappings.Put("aws_access_key_id", "AccessKey");
            keyMappings.Put("aws_secret_access_key", "SecretKey");
            keyMappings.Put("aws_session_token", "SecurityToken");
            keyMappings.Put("role_arn", "RoleARN");
            keyMappings.Put("mfa_serial", "MfaSerialNumber");
        }

        public sealed class ProfileSection
        {
            private readonly TypedHashtable<string, string> settings = new TypedHashtable<string, string>();

            /// <summary>
            ///     Constructor.
            /// </summary>
            public ProfileSection()
            {
            }

            public void AddSetting(string name, string value)
            {
                settings.Put(name, value);
            }

            public string GetSetting(string name)
            {
                string value = settings.GetItem(name);
                return value;
            }
        }

        public ProfileConfigReader(string path)
        {
            configFilePath = path;
            Load();
        }

        private void Load()
        {
            // The existence check comes before IniFile.Load, so a missing file is reported with
            // its path in a LogException.
            if (!StringUtil.FileExists(configFilePath))
            {
                throw new LogException("AWSConfigurationReader", "Can't find configuration file in " + configFilePath);
            }

            IniFile ini = IniFile.Load(configFilePath);
            try
            {
                lastModified = StringUtil.GetLastWriteTime(configFilePath);
            }
            catch (System.IO.IOException)
            {
            }

            foreach (string section in ini.GetSections())
            {
                // Sections with a null or empty name are skipped and produce no profile.
                if (StringUtil.IsNullOrEmpty(section))
                {
                    continue;
                }

                ProfileSection profile = new ProfileSection();
                foreach (string key in ini.GetKeys(section))
                {
                    // credential_source must match exactly, while its value Ec2InstanceMetadata is
                    // compared ignoring case. Any other value for that key adds nothing.
                    if (keyMappings.ContainsKey(key))
                    {
                        profile.AddSetting(keyMappings.GetItem(key), ini.GetValue(section, key));
                    }
                    else if ("credential_source".Equals(key) && StringUtil.EqualsIgnoreCase("Ec2InstanceMetadata", ini.GetValue(section, key)))
                    {
                        profile.AddSetting("UseEC2Roles", "true");
                    }
                }

                profiles.Put(section, profile);
            }
        }

        /// <summary> Gets the profiles.</summary>
        ///
        /// <returns> The profiles. </returns>
        public TypedHashtable<string, ProfileSection> GetProfiles()
        {
            // Returns the reader's own table rather than a copy, so changes made through it are
            // seen by this reader.
            TypedHashtable<string, ProfileSection> result = profiles;
            return result;
        }
    }
}
