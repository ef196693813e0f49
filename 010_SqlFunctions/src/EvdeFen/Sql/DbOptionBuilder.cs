/*
 * Collects option values keyed by DbOptions and hands them out through typed getters. Config
 * stores a value only if its key is not already present, so the first value set for an option wins
 * until Clear; Copy, by contrast, overwrites. Each getter returns its fallback when the key is
 * missing, holds null or holds another type, with no conversion: a string "true" read as a boolean
 * gives the fallback.
 */
using System.Collections.Generic;
using SqlFunctions;

namespace EvdeFen.Sql {
    public class DbOptionBuilder {


        private Dictionary<DbOptions, object> _options = new Dictionary<DbOptions, object>();

        public DbOptionBuilder Config(DbOptions option, object val) {
            SetOption(option, val);
            return this;
        }

        public string GetConfigAsString(DbOptions configName) {
            return GetConfigAsString(configName, "");
        }

        /// <summary>
        /// A string[] is joined with "," through StringUtil.ow; any other non-string value gives
        /// nullValue.
        /// </summary>
        public string GetConfigAsString(DbOptions configName, string nullValue) {
            object val = GetOption(configName);
            if (val is string) {
                return (string)val;
            } else if (val is string[]) {
                return StringUtil.ow(",", (string[])val, true);
            } else {
                return nullValue;
            }
        }

        public string[] GetConfigAsStringArray(DbOptions configName) {
            return GetConfigAsStringArray(configName, new string[0]);
        }

        public string[] GetConfigAsStringArray(DbOptions configName, string[] nullValue) {
            object val = GetOption(configName);
            if (val is string[]) {
                return (string[])val;
            } else {
                return nullValue;
            }
        }

        public bool GetConfigAsBoolean(DbOptions configName) {
            return GetConfigAsBoolean(configName, false);
        }

        public bool GetConfigAsBoolean(DbOptions configName, bool nullValue) {
            object val = GetOption(configName);
            if (val is bool) {
                return (bool)val;
            } else {
                return nullValue;
            }
        }


        /// <summary>
        /// The fallback is -1 here; a boxed long or short is not an int and also yields the
        /// fallback.
        /// </summary>
        public int GetConfigAsInteger(DbOptions configName)
        {
            return GetConfigAsInteger(configName, -1);
        }

        public int GetConfigAsInteger(DbOptions configName, int nullValue)
        {
            object val = GetOption(configName);
            if (val is int)
            {
                return (int)val;
            }
            else
            {
                return nullValue;
            }
        }


        public object GetConfigAsObject(DbOptions configName) {
            return GetOption(configName);
        }

        /// <summary>
        /// Only a missing key or a stored null gives nullValue; a value of any type is returned as
        /// it is.
        /// </summary>
        public object GetConfigAsObject(DbOptions configName, object nullValue) {
            object val = GetOption(configName);
            if (val == null) {
                return nullValue;
            } else {
                return val;
            }
        }

        public void Clear() {
            _options.Clear();
        }

        /// <summary>
        /// Copies every entry of obj into this builder, replacing values for shared keys and
        /// keeping keys that only this builder has.
        /// </summary>
        public void Copy(DbOptionBuilder obj) {
            foreach (KeyValuePair<DbOptions, object> opt in obj._options) {
                _options[opt.Key] = obj._options[opt.Key];
            }
        }

        /// <summary>
        /// Config with a null value still takes the key, so a later non-null Config for that key is
        /// ignored and reads return the fallback.
        /// </summary>
        private void SetOption(DbOptions configName, object configValue) {
            if (!_options.ContainsKey(configName)) {
                _options.Add(configName, configValue);
            }
        }

        private object GetOption(DbOptions configName) {
            if (_options.ContainsKey(configName)) {
                return _options[configName];
            } else {
                return null;
            }
        }
    }
}
