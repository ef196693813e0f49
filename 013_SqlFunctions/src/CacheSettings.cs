/// <summary>
/// this class houses every replication option available along with their default values.
/// </summary>
namespace SqlFunctions {
	using System;


	/// <summary>
	/// Holds the cache and replication settings with their defaults. Create builds a populated
	/// instance from a connection string, an optional override map and an optional base instance
	/// that supplies fallback values.
	/// </summary>
	internal class CacheSettings {

		public string CacheProvider = null;

		public string CacheConnection = null;

		public string CacheStatusProvider = null;

		public string CacheStatusConnection = null;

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

		public bool ReplaceInvalidDatesWithNull = false;

		public bool IgnoreDeletedErrors = false;

		/// <summary>
		/// GetIntervalMinutes combines this value with ReplicateIntervalUnit. The default of 180
		/// days gives 180 × 1440 = 259200 minutes.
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

		public bool StoreGmtDateTime = false;

		public string ReplicateStartDate = null;

		public string ReplicateEndDate = null;

		public bool DisableBackup = false;

		public int LongTextSize = -1;

		public bool HasUpperCaseIdentifierOption = false;

		public bool HasLowerCaseIdentifierOption = false;

		public int TransactionRowLimit = 50000;

		public int FetchBatchSize = 100;

		/// <summary>
		/// Converts ReplicateInterval to minutes by matching a prefix of the lower-cased unit: min
		/// is 1, h is 60, d is 1440, w is 10080, mon is 43200 and y is 525600. A bare "m" or any
		/// unrecognised unit leaves the factor at 0, so the result is 0. For example, 2 "weeks"
		/// gives 20160. ReplicateIntervalUnit must not be null, because ToLower is called on it.
		/// </summary>
		public int GetIntervalMinutes() {
			string text1 = this.ReplicateIntervalUnit.ToLower();
			int num1 = 0;
			if (text1.StartsWith("min")) {
				num1 = 1;
			}
			if (text1.StartsWith("h")) {
				num1 = 60;
			}
			if (text1.StartsWith("d")) {
				num1 = 1440;
			}
			if (text1.StartsWith("w")) {
				num1 = 10080;
			}
			if (text1.StartsWith("mon")) {
				num1 = 43200;
			}
			if (text1.StartsWith("y")) {
				num1 = 525600;
			}
			int num2 = this.ReplicateInterval;
			num2 *= num1;
			return num2;
		}

		/// <summary>
		/// The provider and connection strings are looked up in map1 and then the connection string
		/// itself. Every other option is looked up in map1 and then the cacheoptions pairs, so
		/// BatchSize=500 placed directly in the connection string has no effect. A missing key
		/// falls back to the matching field of options.
		/// </summary>
		public static CacheSettings Create(string str1, TypedHashtable<string, string> map1, CacheSettings options) {
			TypedHashtable<string, string> map2 = new TypedHashtable<string, string>();
			CacheSettings.ParseConnectionString(str1, map2);
			TypedHashtable<string, string> map3 = new TypedHashtable<string, string>();
			if (map2.ContainsKey("cacheoptions")) {
				CacheSettings.ParseCacheOptionPairs(map2.GetItem("cacheoptions"), map3);
			}
			ItemList<TypedHashtable<string, string>> list1 = new ItemList<TypedHashtable<string, string>>();
			if (((map1 != null) && (map1.GetCount2() > 0))) {
				list1.Add(map1);
			}
			list1.Add(map2);
			ItemList<TypedHashtable<string, string>> list2 = new ItemList<TypedHashtable<string, string>>();
			if (((map1 != null) && (map1.GetCount2() > 0))) {
				list2.Add(map1);
			}
			list2.Add(map3);
			CacheSettings options2 = new CacheSettings();
			// With no base instance, the new instance supplies its own fallbacks. Each field is
			// read before it is assigned, so its class default is the value used.
			if (options == null) {
				options = options2;
			}
			options2.CacheProvider = CacheSettings.GetString(list1, "cacheprovider", options.CacheProvider);
			// An empty or missing provider, including an empty one inherited from the base
			// instance, falls back to the cachedriver key, or to null if that key is also absent.
			if (Utilities.IsNullOrEmpty(options2.CacheProvider)) {
				options2.CacheProvider = CacheSettings.GetString(list1, "cachedriver", null);
			}
			options2.CacheConnection = CacheSettings.GetString(list1, "cacheconnection", options.CacheConnection);
			options2.CacheStatusProvider = CacheSettings.GetString(list1, "cachestatusprovider", options.CacheStatusProvider);
			options2.CacheStatusConnection = CacheSettings.GetString(list1, "cachestatusconnection", options.CacheStatusConnection);
			options2.AlterSchema = CacheSettings.GetBool(list2, "AlterSchema", options.AlterSchema);
			options2.AutoTruncateStrings = CacheSettings.GetBool(list2, "AutoTruncateStrings", options.AutoTruncateStrings);
			options2.BatchSize = CacheSettings.GetInt(list2, "BatchSize", options.BatchSize);
			options2.BytesPerCharacter = CacheSettings.GetInt(list2, "BytesPerCharacter", options.BytesPerCharacter);
			options2.ColumnNameIncludeVowels = CacheSettings.GetBool(list2, "ColumnNameIncludeVowels", options.ColumnNameIncludeVowels);
			options2.CommandTimeout = CacheSettings.GetInt(list2, "CommandTimeout", options.CommandTimeout);
			options2.ColumnNameMaxSize = CacheSettings.GetInt(list2, "ColumnNameMaxSize", options.ColumnNameMaxSize);
			options2.ContinueOnError = CacheSettings.GetBool(list2, "ContinueOnError", options.ContinueOnError);
			// Alias order takes precedence over map order. The first alias found in any map
			// decides the value, so DropTable is read only when no map has DropExisting.
			options2.DropExisting = CacheSettings.GetBoolAny(list2, new string[] {
				"DropExisting",
				"DropTable"
			}, options.DropExisting);
			options2.IgnorePartialReplicate = CacheSettings.GetBoolAny(list2, new string[] {
				"IgnorePartialReplicate"
			}, options.IgnorePartialReplicate);
			options2.IgnoreUsingStatusTable = CacheSettings.GetBoolAny(list2, new string[] {
				"IgnoreUsingStatusTable"
			}, options.IgnoreUsingStatusTable);
			options2.ReplaceInvalidDatesWithNull = CacheSettings.GetBool(list2, "ReplaceInvalidDatesWithNull", options.ReplaceInvalidDatesWithNull);
			options2.ReplicateStartDate = CacheSettings.GetString(list2, "ReplicateStartDate", options.ReplicateStartDate);
			options2.ReplicateEndDate = CacheSettings.GetString(list2, "ReplicateEndDate", options.ReplicateEndDate);
			options2.IgnoreDeletedErrors = CacheSettings.GetBoolAny(list2, new string[] {
				"ReplicateIgnoreDeletedErrors",
				"IgnoreDeletedErrors"
			}, options.IgnoreDeletedErrors);
			options2.ReplicateInterval = CacheSettings.GetIntAny(list2, new string[] {
				"ReplicateInterval",
				"StartInterval"
			}, options.ReplicateInterval);
			options2.ReplicateIntervalUnit = CacheSettings.GetStringAny(list2, new string[] {
				"ReplicateIntervalUnit",
				"StartIntervalUnit"
			}, options.ReplicateIntervalUnit);
			options2.SkipDeleted = CacheSettings.GetBoolAny(list2, new string[] {
				"SkipDeleted",
				"ArchiveMode"
			}, options.SkipDeleted);
			options2.StoresUpperCaseIdentifiers = CacheSettings.GetBoolAny(list2, new string[] {
				"StoresUpperCaseIdentifiers",
				"StoreUpperCaseIdentifiers"
			}, options.StoresUpperCaseIdentifiers);
			options2.StoresLowerCaseIdentifiers = CacheSettings.GetBoolAny(list2, new string[] {
				"StoresLowerCaseIdentifiers",
				"StoreLowerCaseIdentifiers"
			}, options.StoresLowerCaseIdentifiers);
			options2.TransactionSize = CacheSettings.GetInt(list2, "TransactionSize", options.TransactionSize);
			options2.UpgradeOnly = CacheSettings.GetBoolAny(list2, new string[] {
				"UpgradeOnly"
			}, options.UpgradeOnly);
			options2.WithTruncate = CacheSettings.GetBoolAny(list2, new string[] {
				"WithTruncate",
				"TruncateTableData"
			}, options.WithTruncate);
			options2.StoreGmtDateTime = CacheSettings.GetBoolAny(list2, new string[] {
				"StoreGMTDateTime"
			}, options.StoreGmtDateTime);
			options2.DisableBackup = CacheSettings.GetBoolAny(list2, new string[] {
				"DisableBackup"
			}, options.DisableBackup);
			options2.LongTextSize = CacheSettings.GetIntAny(list2, new string[] {
				"LongTextSize"
			}, options.LongTextSize);
			// Null is passed as the fallback, so this flag reflects only whether the option was
			// supplied here and ignores the base instance.
			options2.HasUpperCaseIdentifierOption = !Utilities.IsNullOrEmpty(CacheSettings.GetStringAny(list2, new string[] {
				"StoresUpperCaseIdentifiers",
				"StoreUpperCaseIdentifiers"
			}, null));
			options2.HasLowerCaseIdentifierOption = !Utilities.IsNullOrEmpty(CacheSettings.GetStringAny(list2, new string[] {
				"StoresLowerCaseIdentifiers",
				"StoreLowerCaseIdentifiers"
			}, null));
			// These read the same keys as TransactionSize and BatchSize, so TransactionSize=200
			// sets both TransactionSize and TransactionRowLimit to 200. Only the fallbacks differ.
			options2.TransactionRowLimit = CacheSettings.GetInt(list2, "TransactionSize", options.TransactionRowLimit);
			options2.FetchBatchSize = CacheSettings.GetInt(list2, "BatchSize", options.FetchBatchSize);
			options2.UseTempTable = CacheSettings.GetBoolAny(list2, new string[] {
				"Temp",
				"Temporary",
				"UseTempTable"
			}, options.UseTempTable);
			options2.EnforcePrimaryKeys = CacheSettings.GetBool(list2, "EnforcePrimaryKeys", options.EnforcePrimaryKeys);
			options2.AutoCommit = CacheSettings.GetBool(list2, "AutoCommit", options.AutoCommit);
			options2.ClockSkewInterval = CacheSettings.GetInt(list2, "ClockSkewInterval", options.ClockSkewInterval);
			options2.ConvertDateToDateTime = CacheSettings.GetBool(list2, "ConvertDateToDateTime", options.ConvertDateToDateTime);
			return options2;
		}

		/// <summary>
		/// Stores each parsed pair with Secondary as the key and Tertiary as the value. A null
		/// value becomes an empty string, pairs with no key are skipped, and the first occurrence
		/// of a key wins. The value of an "other" key is parsed recursively into the same map, so
		/// keys already seen take precedence over nested ones.
		/// </summary>
		private static void ParseConnectionString(string str1, TypedHashtable<string, string> map1) {
			ConnectionStringParser lo1 = new ConnectionStringParser(str1);
			for (ColumnNames lB1 = lo1.ParseNext(); (lB1 != null); lB1 = lo1.ParseNext()) {
				string text1 = lB1.Secondary;
				if ((text1 == null)) {
					continue;
				}
				if (text1.Equals("other")) {
					CacheSettings.ParseConnectionString(lB1.Tertiary, map1);
				}
				else if (!map1.ContainsKey(text1)) {
					map1.SetItem(text1, ((lB1.Tertiary == null) ? "" : lB1.Tertiary));
				}
			}
		}

		/// <summary>
		/// Splits on commas and accepts keys without values, treating a bare key as "true". For
		/// example, "DropExisting,BatchSize=500" yields DropExisting=true and BatchSize=500. Values
		/// are trimmed, and the first occurrence of a key is kept.
		/// </summary>
		public static void ParseCacheOptionPairs(string str1, TypedHashtable<string, string> map1) {
			ConnectionStringParser lo1 = new ConnectionStringParser(str1);
			lo1.SetPairSeparator(',');
			lo1.SetAllowMissingValue(true);
			for (ColumnNames lB1 = lo1.ParseNext(); (lB1 != null); lB1 = lo1.ParseNext()) {
				string text1;
				string text2;
				if ((lB1.Secondary == null)) {
					continue;
				}
				if ((lB1.Tertiary == null)) {
					text1 = lB1.Secondary;
					text2 = "true";
				}
				else {
					text1 = lB1.Secondary;
					text2 = lB1.Tertiary;
				}
				if (!map1.ContainsKey(text1)) {
					map1.SetItem(text1,Utilities.TrimOrEmpty(text2));
				}
			}
		}

		/// <summary>
		/// Returns the fallback when no map has the key. A present value, even an empty one, is
		/// handed to ParseBoolStrict together with the fallback.
		/// </summary>
		private static bool GetBool(ItemList<TypedHashtable<string, string>> list1, string str1, bool flag1) {
			string text1 = CacheSettings.GetString(list1, str1, null);
			if ((text1 != null)) {
				return Utilities.ParseBoolStrict(text1, flag1);
			}
			return flag1;
		}

		/// <summary>
		/// Stops at the first alias present and parses only its value; later aliases are never
		/// read.
		/// </summary>
		private static bool GetBoolAny(ItemList<TypedHashtable<string, string>> list1, string[] strs, bool flag1) {
			foreach (string text1 in strs) {
				string text2 = CacheSettings.GetString(list1, text1, null);
				if ((text2 != null)) {
					return Utilities.ParseBoolStrict(text2, flag1);
				}
			}
			return flag1;
		}

		private static int GetInt(ItemList<TypedHashtable<string, string>> list1, string str1, int n1) {
			string text1 = CacheSettings.GetString(list1, str1, null);
			if ((text1 != null)) {
				return Utilities.ParseIntOrDefault(text1, n1);
			}
			return n1;
		}

		private static int GetIntAny(ItemList<TypedHashtable<string, string>> list1, string[] strs, int n1) {
			foreach (string text1 in strs) {
				string text2 = CacheSettings.GetString(list1, text1, null);
				if ((text2 != null)) {
					return Utilities.ParseIntOrDefault(text2, n1);
				}
			}
			return n1;
		}

		/// <summary>
		/// Lower-cases the key, so map entries must be stored lower case to be found. The value
		/// comes from the first map in list order that has the key, letting map1 override the
		/// others. A stored empty string is returned unchanged, not replaced by str2.
		/// </summary>
		private static string GetString(ItemList<TypedHashtable<string, string>> list1, string str1, string str2) {
			string text1 = str1.ToLower();
			string text2 = null;
			for (int num1 = 0; (num1 < list1.CountItems()); num1++) {
				TypedHashtable<string, string> map1 = list1.GetItem(num1);
				if (map1.ContainsKey(text1)) {
					text2 = map1.GetItem(text1);
					break;
				}
			}
			return ((text2 != null) ? text2 : str2);
		}

		private static string GetStringAny(ItemList<TypedHashtable<string, string>> list1, string[] strs, string str1) {
			foreach (string text1 in strs) {
				string text2 = CacheSettings.GetString(list1, text1, null);
				if ((text2 != null)) {
					return Utilities.FirstNonEmpty(text2, str1);
				}
			}
			return str1;
		}

	}

}
