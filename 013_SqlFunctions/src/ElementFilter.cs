/*
 * Captures data from path/value events delivered through IIndexSink. Index opens a capture when
 * none is active and the path equals rootPath, or on any path if rootPath is null. Process passes
 * each pair to Collect and closes the capture on a pair whose path equals rootPath. With rootPath
 * null, a capture is never closed.
 */
using System;
using System.Diagnostics;

namespace SqlFunctions
{
	internal class ElementFilter : IIndexSink
	{
		protected internal static readonly string ErrorCode = "500";

		private FilterRule matchedRule;

		private bool active;

		private string rootPath;

		private TypedList<string> values = null;

		private TypedList<string> listValues = null;

		protected internal TypedList<string> valueKeys;

		protected internal TypedList<string> listKeys;

		protected internal TypedList<string> lookupKeys;

		protected internal TypedList<FilterRule> nodeList;

		public void Index(TextBuilder path)
		{
			bool skip = this.active || this.rootPath != null && !path.ToString().Equals(this.rootPath);
			if (!skip)
			{
				this.active = true;
			}
		}

		public void Process(TextBuilder path, string value)
		{
			bool skip = !this.active;
			if (!skip)
			{
				string text = path.ToString();
				this.Collect(text, value);
				skip = (this.rootPath == null || !text.Equals(this.rootPath));
				if (!skip)
				{
					this.active = false;
				}
			}
		}

		private void Collect(string path, string value)
		{
			bool skip = this.lookupKeys == null || !this.lookupKeys.Contains(path);
			if (!skip)
			{
				// lookupKeys and nodeList are parallel lists, so the rule for a path sits at the
				// same index as that path.
				FilterRule rule = this.nodeList.GetElement(this.lookupKeys.IndexOf(path));
				// CONTAINS, in any letter case, means a substring test on the value, while any
				// other comparison needs an exact, case-sensitive match. A later match replaces an
				// earlier one in matchedRule.
				skip = !Utilities.EqualsIgnoreCase(rule.GetComparison(), "CONTAINS");
				if (!skip)
				{
					skip = (value.IndexOf(rule.GetFieldName()) <= -1);
					if (!skip)
					{
						this.matchedRule = rule;
					}
				}
				else
				{
					skip = !value.Equals(rule.GetFieldName());
					if (!skip)
					{
						this.matchedRule = rule;
					}
				}
			}
			// Empty values still take part in rule matching above but are never added to values or
			// listValues.
			skip = (value.Length <= 0 || !this.valueKeys.Contains(path));
			if (!skip)
			{
				skip = (this.values != null);
				if (!skip)
				{
					this.values = new TypedList<string>();
				}
				this.values.Add(Utilities.UnescapeJson(value));
			}
			skip = (value.Length <= 0 || !this.listKeys.Contains(path));
			if (!skip)
			{
				skip = (this.listValues != null);
				if (!skip)
				{
					this.listValues = new TypedList<string>();
				}
				this.listValues.Add(Utilities.UnescapeJson(value));
			}
		}
	}
}
