/*
 * Resolves a type name by asking the optional type resolver with its normalized form and wrapping
 * a found Type in a new TypeTarget, else falling back to the root path node; imports are ignored.
 */
using System;

namespace SqlFunctions
{
	internal sealed class CatalogResolver : IValueIndex
	{
		private IPathNode root;
		private ITypeResolver resolver;

		public CatalogResolver(IPathNode root, ITypeResolver resolver)
		{
			this.root = root;
			this.resolver = resolver;
		}

		public void AddImport(string name, string className, string importid)
		{
		}

		public TypeTarget ResolveType(string name, int kind)
		{
			if (resolver != null)
			{
				Type type = resolver.ResolveType(StringUtil.Normalize(name));
				if (type != null)
				{
					TypeTarget target = new TypeTarget();
					target.TargetType = type;
					return target;
				}
			}
			return root.FindType(name, kind);
		}
	}
}
