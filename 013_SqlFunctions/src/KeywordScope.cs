/*
 * Describes one script keyword: its plain name, its aliases, and the qualified name to use under
 * each of the mirorel, api and arc prefixes. The instance methods map a node or a qualified name
 * to the name for its prefix. The static helpers split, test and build "prefix:name" strings.
 */
using System;

namespace SqlFunctions
{
	internal sealed class KeywordScope
	{
		public KeywordScope(string name, string mirorelName, string apiName, string arcName, params string[] aliases)
		{
			this.name = name;
			this.mirorelName = mirorelName;
			this.apiName = apiName;
			this.arcName = arcName;
			this.aliases = aliases;
		}
		/// <summary>
		/// A node with no prefix is treated as mirorel. An unknown prefix, or an empty name for a known
		/// one, gives "prefix:name".
		/// </summary>
		public string QualifiedName(ScriptNode node)
		{
			string prefix = "mirorel";
			if (node != null && !Utilities.IsNullOrEmpty(node.GetPrefix())){prefix = node.GetPrefix();}
			string result = null;
			if ("mirorel".Equals(prefix)){result = mirorelName;}
			else if ("api".Equals(prefix)){result = apiName;}
			else if ("arc".Equals(prefix)){result = arcName;}
			else{result = prefix + ":" + this.name;}
			if (Utilities.IsNullOrEmpty(result)){result = prefix + ":" + (node == null ? this.name : node.GetLocalName());}
			return result;
		}
		public string ResolveTarget(string qualifiedName)
		{
			// Unlike QualifiedName, an empty stored name for a known prefix is returned as it is.
			// For example, "api:x" gives the api name, and "foo:x" gives "foo:" plus this
			// keyword's name.
			string prefix = PrefixOf(qualifiedName);
			string result = null;
			if ("mirorel".Equals(prefix)){result = mirorelName;}
			else if ("api".Equals(prefix)){result = apiName;}
			else if ("arc".Equals(prefix)){result = arcName;}
			else{result = prefix + ":" + this.name;}
			return result;
		}
		public bool Matches(string keyword)
		{
			// A null keyword never matches. Otherwise the keyword is compared through
			// Utilities.EqualsInvariant with the name first, then with each alias.
			if (keyword == null){return false;}
			if (Utilities.EqualsInvariant(keyword, this.name)){return true;}
			if (aliases != null)
			{
				for (int index = 0; index < aliases.Length; index++)
				{
					if (Utilities.EqualsInvariant(keyword, aliases[index])){return true;}
				}
			}
			return false;
		}
		public static string PrefixOf(string qualifiedName)
		{
			string prefix = "mirorel";
			if (!Utilities.IsNullOrEmpty(qualifiedName))
			{
				int colon = qualifiedName.IndexOf(':');
				// A colon at index 0 is ignored, so ":x" keeps the mirorel prefix.
				if (colon > 0){prefix = StringSlicer.Slice(qualifiedName, 0, colon);}
			}
			return prefix;
		}
		public static bool IsScoped(string qualifiedName)
		{
			// Only these three prefixes count, so a bare name or "foo:x" is not scoped.
			return qualifiedName != null && (qualifiedName.StartsWith("mirorel:") || qualifiedName.StartsWith("api:") || qualifiedName.StartsWith("arc:"));
		}
		public static string Qualify(string qualifiedName, string keyword)
		{
			string result;
			// A null or empty keyword is returned unchanged. Otherwise it takes the prefix of the
			// qualified name, so ("api:last", "call") gives "api:call" and ("last", "call") gives
			// "mirorel:call".
			if (Utilities.IsNullOrEmpty(keyword)){result = keyword;}
			else{result = PrefixOf(qualifiedName) + ":" + keyword;}
			return result;
		}
		public static void RegisterPrefixes(MarkupParser parser)
		{
			if (parser == null){return;}
			parser.AddStopPrefix("mirorel:");
			parser.AddStopPrefix("api:");
			parser.AddStopPrefix("arc:");
		}
		private string name = null;
		private string mirorelName = null;
		private string apiName = null;
		private string arcName = null;
		private string[] aliases = null;
	}
}
