using System;

namespace SqlFunctions
{
    /// <summary>
    /// Identifies keywords
    /// </summary>
    internal sealed class KeywordDefinition
    {
        private string baseName = null;
        private string mirorelName = null;
        private string apiName = null;
        private string arcName = null;
        private string[] aliases = null;

        /// <summary>
        /// Creates an instance of keyword identifier
        /// </summary>
        /// <param name="baseName">MIROREL basic name</param>
        /// <param name="mirorelName">MIROREL full name</param>
        /// <param name="apiName">API name</param>
        /// <param name="arcName">Name with the arc prefix</param>
        /// <param name="aliases">Alias names</param>
        public KeywordDefinition(string baseName, string mirorelName, string apiName, string arcName, params string[] aliases)
        {
            this.baseName = baseName;
            this.mirorelName = mirorelName;
            this.apiName = apiName;
            this.arcName = arcName;
            this.aliases = aliases;
        }

        /// <summary>
        /// Gets the full name of the keyword
        /// </summary>
        /// <param name="element">RsElement object</param>
        /// <returns>The qualified name of the keyword</returns>
        public string ResolveName(ElementNode element)
        {
			string prefix = "mirorel";
			bool f = element != null;
			if (f)
			{
			    f = StringUtil.Xh(element.M());
			    if (!f)
				{
					prefix = element.M();
				}
			}

        // Search by using the XML namespaces defined in the MIROREL element
		string name = null;
        f = "mirorel".Equals(prefix);
			if (f)
			{
				name = mirorelName;
			}
			else
			{
				f = "api".Equals(prefix);
				if (f)
				{
					name = apiName;
				}
				else
				{
					f = "arc".Equals(prefix);
					if (f)
					{
						name = arcName;
			        }
					else
					{
						name = prefix + ":" + baseName;
					}
				}
			}
			f = StringUtil.Xh(name);
			if (f)
			{
				name = prefix + ":" + (element == null ? baseName : element.e());
			}
			return name;
        }

        /// <summary>
        /// Gets the full name of the keyword
        /// </summary>
        /// <param name="keyword">Keyword string</param>
        /// <returns>The qualified name of the keyword</returns>
        public string NameFor(string keyword)
        {
			string prefix = GetPrefix(keyword);

			// Search by using the XML namespaces defined in the MIROREL element
			string name = null;
            bool f = "mirorel".Equals(prefix);
			if (f)
			{
				name = mirorelName;
			}
			else
			{
	            f = "api".Equals(prefix);
				if (f)
				{
				    name = apiName;
				}
				else
				{
	                f = "arc".Equals(prefix);
					if (f)
					{
					    name = arcName;
			        }
					else
					{
	                    name = prefix + ":" + baseName;
					}
				}
			}
			return name;
        }

        /// <summary>
        /// Whether the argument is this keyword
        /// </summary>
        /// <param name="keyword">The keyword string to examine</param>
        /// <returns>True if the string represents this keyword</returns>
        public bool Matches(string keyword)
        {
	        bool result;
	        bool f = keyword != null;
			if (!f)
			{
				result = false;
			}
			else 
			{
			    f = StringUtil.st(keyword, baseName);
			    if (f)
			    {
			        result = true;
			    }
				else
				{
					result = false;
					f = aliases != null;
            		if (f)
					{
						int index = 0;
						while (true)
						{
							f = index < aliases.Length;
							if (!f) break;
							f = StringUtil.st(keyword, aliases[index]);
							if (f)
							{
								result = true;
								break;
							}
							index ++;
						}
					}
				}
			}
			return result;
        }

        /// <summary>
        /// Returns the namespace prefix of the keyword
        /// </summary>
        /// <param name="keyword">Keyword string</param>
        /// <returns>The prefix of the keyword, "mirorel" if none is given</returns>
        public static string GetPrefix(string keyword)
        {
			string prefix = "mirorel";
			bool f = StringUtil.Xh(keyword);
			if (!f)
			{
				int index = keyword.IndexOf(':');
				f = index > 0;
				if (f)
				{
					prefix = StringUtil2.U(keyword, 0, index);
				}
			}
			return prefix;
        }

        /// <summary>
        /// Returns true if the string is in the form of "mirorel:keywrod"
        /// </summary>
        /// <param name="keyword">Keyword string</param>
        /// <returns>True if the string is a keyword in form of namespace:word</returns>
        public static bool IsPrefixed(string keyword)
        {
			bool result = keyword != null && (keyword.StartsWith("mirorel:") || keyword.StartsWith("api:") || keyword.StartsWith("arc:"));
			return result;
        }

        /// <summary>
        /// Returns the qualified name of the argument
        /// </summary>
        /// <param name="keyword">A Keyword string</param>
        /// <param name="name">A string to be qualified</param>
        /// <returns>Qualified string</returns>
        public static string Qualify(string keyword, string name)
        {
			string result;
			bool f = !StringUtil.Xh(name);
			if (!f)
			{
				result = name;
			}
			else
			{
				result = GetPrefix(keyword) + ":" + name;
			}
			return result;
        }
      
        /// <summary>
        /// Set up the namespaces
        /// </summary>
        /// <param name="context">Namespace publishing target</param>
		public static void RegisterPrefixes(ScriptParseContext context)
		{
			bool f = context != null;
			if (f)
				{
				context.sO("mirorel:");
				context.sO("api:");
				context.sO("arc:");
			}
		}
    }
}
