/*
 * Holds a route's path, name, base path and alias, joins base path and path into a full path, and
 * tests a value against the alias, the path and that full path.
 */
namespace SqlFunctions
{
	sealed internal class RouteEntry
	{
		public string Path;
		public string Name;
		public string BasePath;
		public string Alias;
		public RouteEntry()
		{
			this.Path = "";
			this.Name = "";
			BasePath = "";
			Alias = "";
		}
		public RouteEntry(string path)
		{
			this.Path = path;
			this.Name = "";
			BasePath = "";
			Alias = path;
		}
		public RouteEntry(string name,string path,string basePath,string alias)
		{
			this.Path = path;
			this.Name = name;
			BasePath = basePath;
			Alias = alias;
		}
		public string GetFullPath()
		{
			string fullPath = this.Path;
			string result;
			// A slash goes in only when BasePath is non-empty and has no trailing slash: "api"
			// with "users" gives "api/users", "api/" gives "api/users", and "" gives "users".
			bool needsNoSeparator = BasePath.Length <= 0 || BasePath.EndsWith("/");
			if (!needsNoSeparator)
			{
				fullPath = "/" + fullPath;
			}
			fullPath = BasePath + fullPath;
			result = fullPath;
			return result;
		}
		public bool Matches(string value)
		{
			bool matches = StringUtil2.J(Alias,value) || StringUtil2.J(this.Path,value) || StringUtil2.J(value,GetFullPath());
			return matches;
		}
	}
}
