/*
 * Reads a value from the current user's registry hive as a string. It returns an empty string on
 * non-Windows Mono, when the key is missing, or when reading the value fails.
 */
using System;

using Microsoft.Win32;

namespace SqlFunctions
{
    internal sealed class RegistryReader
    {
        public static string ReadRegistryString(string subKey, string valueName)
        {
            string value = ReadValue(Registry.CurrentUser, subKey, valueName);
            return value;
        }
        private static string ReadValue(Microsoft.Win32.RegistryKey root, string subKey, string valueName)
        {
            string value;
            Microsoft.Win32.RegistryKey key;
            string result;
            if ((SynchronizedComponent.IsNonWindowsMono() == true))
            {
                result = "";
            }
            else
            {
                key = root.OpenSubKey(subKey);
                if ((key == null))
                {
                    result = string.Empty;
                }
                else
                {
                    try
                    {
                        // A missing value yields the empty default. A DWORD such as ProxyEnable
                        // comes back as its decimal text, so 1 becomes "1".
                        value = key.GetValue(valueName, string.Empty).ToString();
                    }
                    catch (System.Exception)
                    {
                        value = string.Empty;
                    }
                    result = value;
                }
            }
            return result;
        }
    }
}
