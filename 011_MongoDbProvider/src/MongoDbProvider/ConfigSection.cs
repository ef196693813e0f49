/*
 * Builds a named tree of configuration sections, each holding key/value entries and child
 * sections, and searches that tree for the values of one key. CollectKdcs chooses the search. With
 * no section name it reads only this section's own entries; otherwise it walks the child sections
 * depth first and never looks at its own entries. Matches are appended in order to the caller's
 * list, so the caller owns that list and may pre-fill it.
 */
using System;
namespace MongoDbProvider
{
	internal sealed class ConfigSection {
	    private String name;

		private ItemList<ConfigEntry> entries;

		private ItemList<ConfigSection> subsections;

		public ConfigSection(String sTag)
		{
			this.name = sTag;
			this.entries = new ItemList<ConfigEntry>();
			this.subsections = new ItemList<ConfigSection>();
		}

		public string GetName()
		{
			return this.name;
		}

		public ItemList<ConfigSection> GetSubsections()
		{
			return this.subsections;
		}

		public ItemList<ConfigEntry> GetValues()
		{
			return this.entries;
		}

		public bool HasSubsections()
		{
			if (this.subsections.Size() > 0)
			{
				return true;
			}
			return false;
		}

		public void AddValue(string tag, string value)
		{
			this.entries.Add(new ConfigEntry(tag, value));
		}

		public void AddSubsection(ConfigSection section)
		{
			this.subsections.Add(section);
		}

		public void CollectKdcs(String section, String tag, ItemList<string> value) {
			if (tag == null) {
				return;
			}
			if (section == null) {
				ConfigSection.CollectFromEntries(this.entries, tag, value);
			}
			else if (this.HasSubsections()) {
				ConfigSection.CollectFromSubsections(this.subsections, section, tag, value);
			}
		}

		/// <summary>
		/// The search works at any depth. A section whose name matches adds its entries but is not
		/// searched further down, while a non-matching section with children is searched. Two
		/// same-named sections therefore both add their values.
		/// </summary>
		private static void CollectFromSubsections(ItemList<ConfigSection> subSections, String section, String tag, ItemList<string> value)
		{
			ConfigSection subSection = null;
			for (int i = 0; i < subSections.Size(); i++) {
				subSection = subSections.Get(i);
				if (subSection.GetName().Equals(section)) {
					ConfigSection.CollectFromEntries(subSection.GetValues(), tag, value);
				} else if (subSection.HasSubsections()) {
					ConfigSection.CollectFromSubsections(subSection.GetSubsections(), section, tag, value);
				}
			}
		}

		private static void CollectFromEntries(ItemList<ConfigEntry> entireList, String tag, ItemList<string> value)
		{
			ConfigEntry entry = null;
			for (int i = 0; i < entireList.Size(); i++) {
				entry = entireList.Get(i);
				if (entry.Key().Equals(tag)) {
					value.Add(entry.Value());
				}
			}
		}
	}
}
