/*
 * Holds per-provider options. The culture getters fall back to the current and the invariant
 * culture when unset, and the real-database flag is read from configuration once.
 */
using System;
using System.Globalization;

namespace SqlFunctions {
	internal class ProviderSettings {

		private string connectionName = null;
		public string GetConnectionName() {
			return this.connectionName;
		}

		public void SetConnectionName(string value) {
			this.connectionName = value;
		}

		private Type sourceType;
		public Type GetSourceType() {
			return this.sourceType;
		}

		private Type targetType;
		public Type GetTargetType() {

			return this.targetType;
		}

		private System.Globalization.CultureInfo culture;
		public System.Globalization.CultureInfo GetCulture() {
			// Null is never returned; setting null restores the CurrentCulture default.
			if(this.culture == null) {
				return System.Globalization.CultureInfo.CurrentCulture;
			} else {
				return this.culture;
			}
		}

		public void SetCulture(System.Globalization.CultureInfo value) {
			this.culture = value;
		}

		private System.Globalization.CultureInfo fallbackCulture;
		public System.Globalization.CultureInfo GetFallbackCulture() {
			if(this.fallbackCulture == null) {
				return System.Globalization.CultureInfo.InvariantCulture;
			} else {
				return this.fallbackCulture;
			}
		}

		public void SetFallbackCulture(System.Globalization.CultureInfo value) {
			this.fallbackCulture = value;
		}

		private bool? isRealDatabase;
		public bool IsRealDatabase() {
			// Read and cached on the first call, so later changes to the RealDB property are not
			// seen; the value counts as true when StringUtil.sx matches it to TRUE.
			if(!isRealDatabase.HasValue) {
				isRealDatabase = StringUtil.sx(ProviderConfig.GetProperty("RealDB"), "TRUE");
			}
			return isRealDatabase.Value;
		}
	}
}
