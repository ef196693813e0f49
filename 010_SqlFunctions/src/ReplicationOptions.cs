/*
 * Turns replication settings spread over a connection string, a nested comma-separated option list
 * and an optional override table into one ReplicationOptions object, and writes the option-list
 * side back out as text. ResolveOptions first parses the connection string into key/value pairs
 * and then parses the value stored under the options key into a second table. It reads each field
 * through GetString-based lookups that search the override table before the parsed one.
 * Connection-level keys and option-list keys sit in separate source lists, so a setting is found
 * only where its reader looks.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions {
    /// <summary>
    /// The field initializers are the base defaults: ResolveOptions falls back to a fresh instance
    /// when no defaults object is passed. For the int fields ColumnNameMaxSize, ReplicateInterval,
    /// TransactionSize, BatchSize, CommandTimeout and LongTextSize, a value of -1 makes ToString
    /// leave them out.
    /// </summary>
    internal class ReplicationOptions {
        /// <summary>
        /// The four cache fields are read only from the override table and the connection-string
        /// pairs, never from the nested option list.
        /// </summary>
        public string CacheProvider;
        public string CacheConnection;
        public string CacheStatusProvider;
        public string CacheStatusConnection;
        /// <summary>
        /// The start and end dates are kept as raw strings, and ToString writes them back
        /// unchanged.
        /// </summary>
        public string ReplicateStartDate;
        public string ReplicateEndDate;
        public bool AlterSchema = true;
        public bool AutoCommit = false;
        public bool AutoTruncateStrings = false;
        public int BatchSize = 1000;
        public int BytesPerCharacter = 1;
        public bool ColumnNameIncludeVowels = true;
        public bool ContinueOnError = true;
        public bool ConvertDateToDateTime = false;
        public int CommandTimeout = 300;
        public int ClockSkewInterval = 300;
        public int ColumnNameMaxSize = -1;
        public bool DropExisting = false;
        public bool EnforcePrimaryKeys = true;
        public bool IgnorePartialReplicate = false;
        public bool IgnoreUsingStatusTable = false;
        public bool MergeAlways = false;
        public bool ReplaceInvalidDatesWithNull = false;
        public bool ReplicateIgnoreDeletedErrors = false;
        /// <summary>
        /// Together with ReplicateIntervalUnit, this gives the span that GetIntervalInMinutes
        /// converts; the defaults give 180 days.
        /// </summary>
        public int ReplicateInterval = 180;
        public string ReplicateIntervalUnit = "days";
        public bool StoresUpperCaseIdentifiers = false;
        public bool StoresLowerCaseIdentifiers = false;
        public bool SkipDeleted = false;
        public int TransactionSize = -1;
        public bool UseTempTable = true;
        public bool UpgradeOnly = false;
        public bool WithTruncate = false;
        public bool StoreGMTDateTime = false;
        public bool DisableBackup = false;
        public int LongTextSize = -1;
        public string TempTableSuffix = "";
        /// <summary>
        /// A null array means the option was not set, and ToString then omits it; a non-null array
        /// is written even when it is empty.
        /// </summary>
        public string[] TreatWarningAsError = null;
        public string TableNamePrefix = "";
        public string CustomizedDatetimeFormat = "";
        public string Culture = "";
        public string StatusIdentifier = "_id";
        public string DeletionBehavior = "";
        public bool UseSourceSchemaInMerge = false;
        public string[] IncrementalCheckColumns = null;
        /// <summary>
        /// OnModified and Mask are looked up among the connection-level sources, not in the option
        /// list.
        /// </summary>
        public string OnModified = null;
        public string Mask = null;
        public string TransferMode = "";
        public bool EnableDuplicateProtection = true;
        /// <summary>
        /// These flags record whether either spelling of the identifier-case option was actually
        /// found, while the Stores fields also carry defaults.
        /// </summary>
        public bool HasUpperCaseIdentifierOption = false;
        public bool HasLowerCaseIdentifierOption = false;
        /// <summary>
        /// These hold the same keys as TransactionSize and BatchSize but fall back to separate
        /// defaults. With no BatchSize given, BatchSize stays 1000 and BatchSizeDefault stays 100;
        /// with BatchSize=500, both become 500.
        /// </summary>
        public int TransactionSizeDefault = 50000;
        public int BatchSizeDefault = 100;

        /// <summary>
        /// Multiplies ReplicateInterval by a minutes-per-unit factor picked from a case-insensitive
        /// prefix of ReplicateIntervalUnit. A null unit throws at ToLower.
        /// </summary>
        public int GetIntervalInMinutes() {
            string unit = ReplicateIntervalUnit.ToLower();
            // An unrecognized unit leaves the factor at 0, so the result is 0 minutes rather than
            // an error.
            int factor = 0;
            // "min" and "mon" are tested separately, so a bare "m" matches neither and gives 0.
            // The tests are independent ifs, but no input matches two of the prefixes.
            if (unit.StartsWith("min")) {
                factor = 1;
            }
            if (unit.StartsWith("h")) {
                factor = 60;
            }
            if (unit.StartsWith("d")) {
                factor = 1440;
            }
            if (unit.StartsWith("w")) {
                factor = 10080;
            }
            // A month counts as 30 days (30 × 1440 = 43200 minutes), and a year on the next test
            // as 365 days (365 × 1440 = 525600).
            if (unit.StartsWith("mon")) {
                factor = 43200;
            }
            if (unit.StartsWith("y")) {
                factor = 525600;
            }

            // With the defaults, 180 × 1440 gives 259200 minutes; "2 weeks" gives 2 × 10080 =
            // 20160.
            return ReplicateInterval * factor;
        }

        /// <summary>
        /// This is ResolveOptions with the nested option list read from the "cacheoptions" key of
        /// the connection string.
        /// </summary>
        public static ReplicationOptions ParseCacheOptions(string connectionString, TypedHashtable<string, string> overrides, ReplicationOptions defaults) {
            ReplicationOptions result = ResolveOptions(connectionString, overrides, defaults, "cacheoptions");
            return result;
        }

        /// <summary>
        /// Precedence per setting runs from the override table to the parsed connection string or
        /// option list, and then to the matching field of defaults. A null or empty override table
        /// is simply left out of both source lists.
        /// </summary>
        public static ReplicationOptions ResolveOptions(string connectionString, TypedHashtable<string, string> overrides, ReplicationOptions defaults, string optionsKey) {
            TypedHashtable<string, string> connectionProps = new TypedHashtable<string, string>();
            // Pairs from the connection string go here. Inside ParseConnectionOptions the first
            // occurrence of a key wins, including keys pulled up from nested "other" entries.
            ParseConnectionOptions(connectionString, connectionProps);
            TypedHashtable<string, string> optionProps = new TypedHashtable<string, string>();
            // optionsKey is used exactly as given, not lower-cased the way GetString lower-cases
            // its names.
            if (connectionProps.ContainsKey(optionsKey)) {
                ParseOptionList(connectionProps.GetItem(optionsKey), optionProps);
            }

            // Source list for connection-level settings: overrides first, then the
            // connection-string pairs.
            RecordList<TypedHashtable<string, string>> cacheSources = new RecordList<TypedHashtable<string, string>>();
            if (overrides != null && overrides.GetCount() > 0) {
                cacheSources.Add(overrides);
            }

            cacheSources.Add(connectionProps);
            // Source list for option-list settings: overrides first, then the pairs parsed from
            // the nested list. Connection-string pairs are not in this list, so a setting such as
            // BatchSize written directly in the connection string is not seen.
            RecordList<TypedHashtable<string, string>> optionSources = new RecordList<TypedHashtable<string, string>>();
            if (overrides != null && overrides.GetCount() > 0) {
                optionSources.Add(overrides);
            }

            optionSources.Add(optionProps);
            var options = new ReplicationOptions();
            // Without defaults, the new object serves as its own defaults. Each assignment below
            // reads the field's initial value before overwriting it, so the initializers act as
            // the defaults.
            if (defaults == null) {
                defaults = options;
            }

            options.CacheProvider = GetString(cacheSources, "cacheprovider", defaults.CacheProvider);
            // When StringUtil.Xh holds for the provider found so far, the "cachedriver" key is
            // tried instead. Its default is null, so the supplied default provider is not kept on
            // this path.
            if (StringUtil.Xh(options.CacheProvider)) {
                options.CacheProvider = GetString(cacheSources, "cachedriver", null);
            }

            options.CacheConnection = GetString(cacheSources, "cacheconnection", defaults.CacheConnection);
            options.CacheStatusProvider = GetString(cacheSources, "cachestatusprovider", defaults.CacheStatusProvider);
            options.CacheStatusConnection = GetString(cacheSources, "cachestatusconnection", defaults.CacheStatusConnection);
            // From here most settings come from the option-list sources, with names lower-cased by
            // GetString before lookup.
            options.AlterSchema = GetBool(optionSources, "AlterSchema", defaults.AlterSchema);
            options.AutoTruncateStrings = GetBool(optionSources, "AutoTruncateStrings", defaults.AutoTruncateStrings);
            options.BatchSize = GetInt(optionSources, "BatchSize", defaults.BatchSize);
            options.BytesPerCharacter = GetInt(optionSources, "BytesPerCharacter", defaults.BytesPerCharacter);
            options.ColumnNameIncludeVowels = GetBool(optionSources, "ColumnNameIncludeVowels", defaults.ColumnNameIncludeVowels);
            options.CommandTimeout = GetInt(optionSources, "CommandTimeout", defaults.CommandTimeout);
            options.ColumnNameMaxSize = GetInt(optionSources, "ColumnNameMaxSize", defaults.ColumnNameMaxSize);
            options.ContinueOnError = GetBool(optionSources, "ContinueOnError", defaults.ContinueOnError);
            // The *Any readers try aliases in order and stop at the first name that has a value.
            // If both DropExisting and DropTable are given, DropExisting decides, even when its
            // value does not parse.
            options.DropExisting = GetBoolAny(optionSources, new string[2] { "DropExisting", "DropTable" }, defaults.DropExisting);
            options.IgnorePartialReplicate = GetBoolAny(optionSources, new string[1] { "IgnorePartialReplicate" }, defaults.IgnorePartialReplicate);
            options.IgnoreUsingStatusTable = GetBoolAny(optionSources, new string[1] { "IgnoreUsingStatusTable" }, defaults.IgnoreUsingStatusTable);
            options.MergeAlways = GetBoolAny(optionSources, new string[1] { "MergeAlways" }, defaults.MergeAlways);
            options.ReplaceInvalidDatesWithNull = GetBool(optionSources, "ReplaceInvalidDatesWithNull", defaults.ReplaceInvalidDatesWithNull);
            options.ReplicateStartDate = GetString(optionSources, "ReplicateStartDate", defaults.ReplicateStartDate);
            options.ReplicateEndDate = GetString(optionSources, "ReplicateEndDate", defaults.ReplicateEndDate);
            options.ReplicateIgnoreDeletedErrors = GetBoolAny(optionSources, new string[2] { "ReplicateIgnoreDeletedErrors", "IgnoreDeletedErrors" }, defaults.ReplicateIgnoreDeletedErrors);
            // ReplicateInterval and its unit each accept an older alias. Each pair is resolved on
            // its own, so the interval and the unit can come from different spellings.
            options.ReplicateInterval = GetIntAny(optionSources, new string[2] { "ReplicateInterval", "StartInterval" }, defaults.ReplicateInterval);
            options.ReplicateIntervalUnit = GetStringAny(optionSources, new string[2] { "ReplicateIntervalUnit", "StartIntervalUnit" }, defaults.ReplicateIntervalUnit);
            options.SkipDeleted = GetBoolAny(optionSources, new string[2] { "SkipDeleted", "ArchiveMode" }, defaults.SkipDeleted);
            options.StoresUpperCaseIdentifiers = GetBoolAny(optionSources, new string[2] { "StoresUpperCaseIdentifiers", "StoreUpperCaseIdentifiers" }, defaults.StoresUpperCaseIdentifiers);
            options.StoresLowerCaseIdentifiers = GetBoolAny(optionSources, new string[2] { "StoresLowerCaseIdentifiers", "StoreLowerCaseIdentifiers" }, defaults.StoresLowerCaseIdentifiers);
            options.TransactionSize = GetInt(optionSources, "TransactionSize", defaults.TransactionSize);
            options.UpgradeOnly = GetBoolAny(optionSources, new string[1] { "UpgradeOnly" }, defaults.UpgradeOnly);
            options.WithTruncate = GetBoolAny(optionSources, new string[2] { "WithTruncate", "TruncateTableData" }, defaults.WithTruncate);
            options.StoreGMTDateTime = GetBoolAny(optionSources, new string[1] { "StoreGMTDateTime" }, defaults.StoreGMTDateTime);
            options.DisableBackup = GetBoolAny(optionSources, new string[1] { "DisableBackup" }, defaults.DisableBackup);
            options.LongTextSize = GetIntAny(optionSources, new string[1] { "LongTextSize" }, defaults.LongTextSize);
            options.TempTableSuffix = GetString(optionSources, "TempTableSuffix", defaults.TempTableSuffix);
            options.TreatWarningAsError = GetListAny(optionSources, new string[1] { "TreatWarningAsError" }, defaults.TreatWarningAsError);
            options.TableNamePrefix = GetString(optionSources, "TableNamePrefix", defaults.TableNamePrefix);
            options.CustomizedDatetimeFormat = GetString(optionSources, "CustomizedDatetimeFormat", defaults.CustomizedDatetimeFormat);
            options.Culture = GetString(optionSources, "Culture", defaults.Culture);
            options.StatusIdentifier = GetString(optionSources, "StatusIdentifier", defaults.StatusIdentifier);
            options.DeletionBehavior = GetString(optionSources, "DeletionBehavior", defaults.DeletionBehavior);
            options.UseSourceSchemaInMerge = GetBoolAny(optionSources, new string[1] { "UseSourceSchemaInMerge" }, defaults.UseSourceSchemaInMerge);
            options.IncrementalCheckColumns = GetListAny(optionSources, new string[1] { "IncrementalCheckColumns" }, defaults.IncrementalCheckColumns);
            // Unlike StoresUpperCaseIdentifiers, this never takes a default. It is true only when
            // a value is found under either spelling and StringUtil.Xh does not hold for that
            // value.
            options.HasUpperCaseIdentifierOption = !StringUtil.Xh(GetStringAny(optionSources, new string[2] { "StoresUpperCaseIdentifiers", "StoreUpperCaseIdentifiers" }, null));
            options.HasLowerCaseIdentifierOption = !StringUtil.Xh(GetStringAny(optionSources, new string[2] { "StoresLowerCaseIdentifiers", "StoreLowerCaseIdentifiers" }, null));
            options.TransactionSizeDefault = GetInt(optionSources, "TransactionSize", defaults.TransactionSizeDefault);
            options.BatchSizeDefault = GetInt(optionSources, "BatchSize", defaults.BatchSizeDefault);
            // Three names are accepted, tried in the order Temp, Temporary, UseTempTable.
            options.UseTempTable = GetBoolAny(optionSources, new string[3] { "Temp", "Temporary", "UseTempTable" }, defaults.UseTempTable);
            options.EnforcePrimaryKeys = GetBool(optionSources, "EnforcePrimaryKeys", defaults.EnforcePrimaryKeys);
            options.AutoCommit = GetBool(optionSources, "AutoCommit", defaults.AutoCommit);
            options.ClockSkewInterval = GetInt(optionSources, "ClockSkewInterval", defaults.ClockSkewInterval);
            options.ConvertDateToDateTime = GetBool(optionSources, "ConvertDateToDateTime", defaults.ConvertDateToDateTime);
            // OnModified and Mask use cacheSources, so they are found in the connection string
            // itself rather than in the nested list.
            options.OnModified = GetString(cacheSources, "OnModified", defaults.OnModified);
            options.Mask = GetString(cacheSources, "Mask", defaults.Mask);
            options.TransferMode = GetString(optionSources, "TransferMode", defaults.TransferMode);
            options.EnableDuplicateProtection = GetBoolAny(optionSources, new string[1] { "EnableDuplicateProtection" }, defaults.EnableDuplicateProtection);
            return options;
        }

        /// <summary>
        /// Produces a comma-separated option list in the form ParseOptionList reads. Boolean flags
        /// are written by name only when true, since a bare name parses as "true". The three
        /// options written here that default to true get "=False" when off.
        /// </summary>
        public override string ToString() {
            SqlTextBuilder builder = new SqlTextBuilder();
            // These three entries are written unconditionally. A flag that defaults to true but is
            // off gets an explicit "=False", because an absent name would read back as the default
            // true.
            builder.Ym("ColumnNameIncludeVowels").Ym(ColumnNameIncludeVowels ? "" : "=False").Ym(",");
            builder.Ym("AlterSchema").Ym(AlterSchema ? "" : "=False").Ym(",");
            // BytesPerCharacter is written with its value even when it equals the default of 1.
            builder.Ym("BytesPerCharacter").Ym("=").Ym(BytesPerCharacter).Ym(",");
            if (SkipDeleted) {
                builder.Ym("SkipDeleted").Ym(",");
            }

            if (AutoTruncateStrings) {
                builder.Ym("AutoTruncateStrings").Ym(",");
            }

            if (WithTruncate) {
                // WithTruncate is written under its alias TruncateTableData, which ResolveOptions
                // accepts as the second name for this field.
                builder.Ym("TruncateTableData").Ym(",");
            }

            builder.Ym("ContinueOnError").Ym(ContinueOnError ? "" : "=False").Ym(",");

            if (ReplaceInvalidDatesWithNull) {
                builder.Ym("ReplaceInvalidDatesWithNull").Ym(",");
            }

            if (DropExisting) {
                builder.Ym("DropExisting").Ym(",");
            }

            if (StoresUpperCaseIdentifiers) {
                builder.Ym("StoresUpperCaseIdentifiers").Ym(",");
            }

            if (StoresLowerCaseIdentifiers) {
                builder.Ym("StoresLowerCaseIdentifiers").Ym(",");
            }

            // -1 is the not-set value for these int fields. ReplicateInterval, BatchSize and
            // CommandTimeout default to 180, 1000 and 300, so they are written unless someone set
            // them to -1.
            if (ColumnNameMaxSize != -1) {
                builder.Ym("ColumnNameMaxSize").Ym("=").Ym(ColumnNameMaxSize).Ym(",");
            }

            if (ReplicateInterval != -1) {
                builder.Ym("ReplicateInterval").Ym("=").Ym(ReplicateInterval).Ym(",");
            }

            // With the default "days", this entry is present unless the unit was replaced by a
            // value for which StringUtil.Xh holds.
            if (!StringUtil.Xh(ReplicateIntervalUnit)) {
                builder.Ym("ReplicateIntervalUnit").Ym("=").Ym(ReplicateIntervalUnit).Ym(",");
            }

            if (TransactionSize != -1) {
                builder.Ym("TransactionSize").Ym("=").Ym(TransactionSize).Ym(",");
            }

            if (BatchSize != -1) {
                builder.Ym("BatchSize").Ym("=").Ym(BatchSize).Ym(",");
            }

            if (CommandTimeout != -1) {
                builder.Ym("CommandTimeout").Ym("=").Ym(CommandTimeout).Ym(",");
            }

            if (ConvertDateToDateTime) {
                builder.Ym("ConvertDateToDateTime").Ym(",");
            }

            if (!StringUtil.Xh(ReplicateStartDate)) {
                builder.Ym("ReplicateStartDate").Ym("=").Ym(ReplicateStartDate).Ym(",");
            }

            if (!StringUtil.Xh(ReplicateEndDate)) {
                builder.Ym("ReplicateEndDate").Ym("=").Ym(ReplicateEndDate).Ym(",");
            }

            if (StoreGMTDateTime) {
                builder.Ym("StoreGMTDateTime").Ym(",");
            }

            if (DisableBackup) {
                builder.Ym("DisableBackup").Ym(",");
            }

            if (LongTextSize != -1) {
                builder.Ym("LongTextSize").Ym("=").Ym(LongTextSize).Ym(",");
            }

            if (IgnorePartialReplicate) {
                builder.Ym("IgnorePartialReplicate").Ym(",");
            }

            if (IgnoreUsingStatusTable) {
                builder.Ym("IgnoreUsingStatusTable").Ym(",");
            }

            if (UpgradeOnly) {
                builder.Ym("UpgradeOnly").Ym(",");
            }

            if (!StringUtil.Xh(TempTableSuffix)) {
                builder.Ym("TempTableSuffix").Ym("=").Ym(TempTableSuffix).Ym(",");
            }

            if (!StringUtil.Xh(TableNamePrefix)) {
                builder.Ym("TableNamePrefix").Ym("=").Ym(TableNamePrefix).Ym(",");
            }

            if (TreatWarningAsError != null) {
                // The items are joined by commas inside one pair of double quotes. For example,
                // {"A","B"} gives TreatWarningAsError="A,B", and an empty array gives
                // TreatWarningAsError="".
                builder.Ym("TreatWarningAsError").Ym("=\"");
                for (int index = 0; index < TreatWarningAsError.Length; index++) {
                    if (index == TreatWarningAsError.Length - 1) {
                        builder.Ym(TreatWarningAsError[index]);
                    } else {
                        builder.Ym(TreatWarningAsError[index]).Ym(",");
                    }
                }

                builder.Ym("\"").Ym(",");
            }

            if (MergeAlways) {
                // Unlike the other true-only flags, MergeAlways is written with an explicit "="
                // and its value.
                builder.Ym("MergeAlways").Ym("=").Ym(MergeAlways).Ym(",");
            }

            if (!StringUtil.Xh(CustomizedDatetimeFormat)) {
                builder.Ym("CustomizedDatetimeFormat").Ym("=").Ym(CustomizedDatetimeFormat).Ym(",");
            }

            if (!StringUtil.Xh(Culture)) {
                builder.Ym("Culture").Ym("=").Ym(Culture).Ym(",");
            }

            // The default "_id" does not satisfy this guard by itself being a default, so
            // StatusIdentifier appears in the output unless it was changed to a value for which
            // StringUtil.Xh holds.
            if (!StringUtil.Xh(StatusIdentifier)) {
                builder.Ym("StatusIdentifier").Ym("=").Ym(StatusIdentifier).Ym(",");
            }

            if (!StringUtil.Xh(DeletionBehavior)) {
                builder.Ym("DeletionBehavior").Ym("=").Ym(DeletionBehavior).Ym(",");
            }

            if (UseSourceSchemaInMerge) {
                builder.Ym("UseSourceSchemaInMerge").Ym("=").Ym(UseSourceSchemaInMerge).Ym(",");
            }

            if (IncrementalCheckColumns != null) {
                builder.Ym("IncrementalCheckColumns").Ym("=\"");
                for (int index = 0; index < IncrementalCheckColumns.Length; index++) {
                    if (index == IncrementalCheckColumns.Length - 1) {
                        builder.Ym(IncrementalCheckColumns[index]);
                    } else {
                        builder.Ym(IncrementalCheckColumns[index]).Ym(",");
                    }
                }

                builder.Ym("\"").Ym(",");
            }

            if (!StringUtil.Xh(TransferMode)) {
                builder.Ym("TransferMode").Ym("=").Ym(TransferMode).Ym(",");
            }

            // EnableDuplicateProtection defaults to true, so it is written only when it is off.
            if (!EnableDuplicateProtection) {
                builder.Ym("EnableDuplicateProtection").Ym("=").Ym(EnableDuplicateProtection).Ym(",");
            }

            // Each entry above ends with a comma, so this step acts on the separator left by the
            // last written entry. Settings not written here, such as the cache fields, OnModified,
            // Mask, UseTempTable, EnforcePrimaryKeys, AutoCommit and ClockSkewInterval, come back
            // from defaults after a round trip.
            if (builder.ToString().EndsWith(",")) {
                builder.b(builder.U() - 1, builder.U());
            }

            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Walks the connection string entry by entry into target. Entries with a null Kind are
        /// skipped, and an entry whose Kind is "other" has its Label parsed recursively as another
        /// connection string into the same table.
        /// </summary>
        private static void ParseConnectionOptions(string text, TypedHashtable<string, string> target) {
            ColumnOptions option;
            ConnectionStringParser parser = new ConnectionStringParser(text);
            while ((option = parser.ParseNext()) != null) {
                string key = option.Kind;
                if (key == null) {
                    continue;
                }

                if (key.Equals("other")) {
                    ParseConnectionOptions(option.Label, target);
                } else if (!target.ContainsKey(key)) {
                    target.Put(key, (option.Label == null) ? "" : option.Label);
                }
            }
        }

        /// <summary>
        /// Parses a comma-delimited list in strict mode. It is used for the nested option list in
        /// ResolveOptions and is public, so callers can fill a table in the same form.
        /// </summary>
        public static void ParseOptionList(string text, TypedHashtable<string, string> target) {
            ConnectionStringParser parser = new ConnectionStringParser(text);
            parser.SetDelimiter(',');
            parser.SetStrictMode(true);
            ColumnOptions option;
            while ((option = parser.ParseNext()) != null) {
                if (option.Kind == null) {
                    continue;
                }

                string key;
                string value;
                // A bare name with no value becomes "true", which is why ToString writes true
                // flags by name alone.
                if (option.Label == null) {
                    key = option.Kind;
                    value = "true";
                } else {
                    key = option.Kind;
                    value = option.Label;
                }

                // As in ParseConnectionOptions, the first occurrence of a key wins. The stored
                // value is first passed through StringUtil.Xf.
                if (!target.ContainsKey(key)) {
                    target.Put(key, StringUtil.Xf(value));
                }
            }
        }

        /// <summary>
        /// A found value, even an empty one, goes to StringUtil.su together with the default. Only
        /// a missing key returns the default directly.
        /// </summary>
        private static bool GetBool(RecordList<TypedHashtable<string, string>> sources, string name, bool defaultValue) {
            string value = GetString(sources, name, null);
            bool result;
            if (value != null) {
                result = StringUtil.su(value, defaultValue);
            } else {
                result = defaultValue;
            }

            return result;
        }

        /// <summary>
        /// The first alias that has a value decides the result; later aliases are not consulted
        /// even if that value does not convert.
        /// </summary>
        private static bool GetBoolAny(RecordList<TypedHashtable<string, string>> sources, string[] names, bool defaultValue) {
            for (int index = 0; index < names.Length; index++) {
                string value = GetString(sources, names[index], null);
                if (value != null) {
                    return StringUtil.su(value, defaultValue);
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// This follows the same pattern as GetBool, with StringUtil.sv doing the conversion.
        /// </summary>
        private static int GetInt(RecordList<TypedHashtable<string, string>> sources, string name, int defaultValue) {
            string value = GetString(sources, name, null);
            int result;
            if (value != null) {
                result = StringUtil.sv(value, defaultValue);
            } else {
                result = defaultValue;
            }

            return result;
        }

        /// <summary>
        /// The first alias that has a value decides, through StringUtil.sv.
        /// </summary>
        private static int GetIntAny(RecordList<TypedHashtable<string, string>> sources, string[] names, int defaultValue) {
            for (int index = 0; index < names.Length; index++) {
                string value = GetString(sources, names[index], null);
                if (value != null) {
                    return StringUtil.sv(value, defaultValue);
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// The name is lower-cased before lookup, and the sources are searched in list order. The
        /// first source that contains the key ends the search, so an override hides the parsed
        /// table even when its value is null.
        /// </summary>
        private static string GetString(RecordList<TypedHashtable<string, string>> sources, string name, string defaultValue) {
            string key = name.ToLower();
            string value = null;
            for (int index = 0; index < sources.CountItems(); index++) {
                TypedHashtable<string, string> source = sources.GetAt(index);
                if (source.ContainsKey(key)) {
                    value = source.GetItem(key);
                    break;
                }
            }

            // A missing key, or a key stored with a null value, yields defaultValue; an empty
            // string is returned as is.
            string result = value ?? defaultValue;
            return result;
        }

        /// <summary>
        /// Unlike GetString, a found value here is passed through StringUtil.sR with the default
        /// before being returned.
        /// </summary>
        private static string GetStringAny(RecordList<TypedHashtable<string, string>> sources, string[] names, string defaultValue) {
            for (int index = 0; index < names.Length; index++) {
                string value = GetString(sources, names[index], null);
                if (value != null) {
                    return StringUtil.sR(value, defaultValue);
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// This uses the same first-source-wins lookup as GetString. The found value is trimmed,
        /// split on commas by StringUtil.KJ, and each piece is trimmed again; a missing key gives
        /// defaultValue.
        /// </summary>
        private static string[] GetList(RecordList<TypedHashtable<string, string>> sources, string name, string[] defaultValue) {
            string key = name.ToLower();
            string value = null;
            for (int index = 0; index < sources.CountItems(); index++) {
                TypedHashtable<string, string> source = sources.GetAt(index);
                if (source.ContainsKey(key)) {
                    value = source.GetItem(key);
                    break;
                }
            }

            string[] items = null;
            if (value != null) {
                items = StringUtil.KJ(value.Trim(), ",");
                for (int position = 0; position < items.Length; position++) {
                    items[position] = items[position].Trim();
                }
            }

            string[] result = items ?? defaultValue;
            return result;
        }

        /// <summary>
        /// The first alias that yields a list decides; defaultValue is returned only when no alias
        /// has a value.
        /// </summary>
        private static string[] GetListAny(RecordList<TypedHashtable<string, string>> sources, string[] names, string[] defaultValue) {
            for (int index = 0; index < names.Length; index++) {
                string[] items = GetList(sources, names[index], null);
                if (items != null) {
                    return items;
                }
            }

            return defaultValue;
        }
    }
}
