/*
 * Resolves type names against libraries named in imports, falling back to another index. AddImport
 * loads each library into a search list, adding it once, and records an alias entry when a class
 * name is given. ResolveType tries an alias-qualified lookup, then each loaded library in import
 * order, then the fallback index, and returns the first non-null result.
 */
using System;

namespace SqlFunctions
{
	internal sealed class ImportResolver : IValueIndex
	{
		private ValueList cur, cls;
		private IPathNode ns;
		private IValueIndex cls_;

		public ImportResolver(IValueIndex h, IPathNode r) 
		{
			cur = new ValueList();
			cls = new ValueList();
			cls_ = h;
			ns = r;
		}

		public void AddImport(string name, string className, string importid)
		{
			IPathNode nss = ns.LoadAssembly(name);
			if (nss == null) 
			{
				throw new LogException("mirorel:import", "Could not find the library '" + name + "'.");
			}
			if (!cur.Contains(nss)) 
			{
				cur.Add(nss);
			}
			// A missing alias is stored as the empty string, which matches the empty prefix of an
			// undotted name: with class name 'ns' and no alias, 'Foo' is also tried as 'ns.Foo'.
			if (importid == null) 
			{
				importid = "";
			}
			if (!TextUtil2.IsEmpty(className)) 
			{
				cls.Add(new ImportEntry(importid, className, nss));
			}
		}
        
		private TypeTarget lookupClasses(string name, int kind) 
		{
			for (int i = 0; i < cur.Count(); i++) 
			{
				IPathNode r = (IPathNode) cur.ItemAt(i);
				TypeTarget cl = r.FindType(name, kind); 
				if (cl != null) 
				{
					return cl;
				}
			}
			return null;
		}

		public TypeTarget ResolveType(string name_, int kind) 
		{
			TypeTarget result;

			int dot = name_.IndexOf('.');
			string prefix = "";
			string postfix = name_;
			// Splits at the first dot only when it is not the first character: 'db.Orders.Item'
			// gives alias 'db' and rest 'Orders.Item', while '.Foo' keeps an empty prefix.
			if (dot > 0) 
			{
				prefix = StringUtil2.SubstringRange(name_, 0, dot);
				postfix = StringUtil2.SubstringFrom(name_, dot + 1);
			}
			if (prefix != null) 
			{
				result = loadClass2(prefix, postfix, kind);
			} 
			else 
			{
				result = null;
			}
			if (result == null) 
			{
				result = lookupClasses(name_, kind);
			}
			if (result == null) 
			{
				result = cls_.ResolveType(name_, kind);
			}
			return result;
		}

		private TypeTarget loadClass2(string name_, string alt, int line)
		{
			// Walks entries newest first, so a later import that reuses an alias is tried before
			// earlier ones.
			int i = cls.Count() - 1;
			while (i >= 0) 
			{
				ImportEntry r = (ImportEntry) cls.ItemAt(i);
				if (r.Alias.Equals(name_)) 
				{
					string name = r.Prefix + "." + alt;
					TypeTarget result = r.Library.FindType(name, line);
					if (result != null) 
					{
						return result;
					}
				}
				i--;
			}
			return null;
		}

		internal sealed class ImportEntry 
		{
			public IPathNode Library;
			public string Prefix;
			public string Alias;

			public ImportEntry(string i, string n, IPathNode major) 
			{
				Alias = i;
				Prefix = n;
				Library = major;
			}
		}
	}
}
