/*
 * Keeps one ConnectorAssembly per assembly, keyed by the lower-cased full assembly name, and five
 * KindIndex tables that map names to the connector types found in loaded assemblies.
 * LoadConnectors returns the cached entry, or creates and stores one under syncRoot. It then scans
 * the exported types and registers each concrete class once for every connector interface it
 * implements, both in the matching index and in the ConnectorAssembly. Find picks the index for a
 * kind and returns the first target registered under a name. Each index has its own lock, separate
 * from syncRoot.
 */
using System.Collections;
using System.Collections.Generic;

namespace SqlFunctions
{
	internal sealed class ConnectorRegistry
	{
		private System.Collections.Hashtable assemblies = new System.Collections.Hashtable();
		private object syncRoot = new object();
		private ConnectorRegistry.KindIndex textSources = new ConnectorRegistry.KindIndex(1);
		private ConnectorRegistry.KindIndex pathResolvers = new ConnectorRegistry.KindIndex(2);
		private ConnectorRegistry.KindIndex evaluators = new ConnectorRegistry.KindIndex(3);
		private ConnectorRegistry.KindIndex formatters = new ConnectorRegistry.KindIndex(4);
		private ConnectorRegistry.KindIndex valueHolders = new ConnectorRegistry.KindIndex(5);
		private ErrorLogger logger = null;

		public ConnectorRegistry(ErrorLogger errorLogger)
		{
			this.logger = errorLogger;
		}

		public ConnectorAssembly LoadConnectors(System.Reflection.Assembly assembly)
		{
			ConnectorAssembly connectorAssembly;
			lock (this.syncRoot)
			{
				// A second call for the same assembly returns the existing entry without scanning
				// again.
				connectorAssembly = (ConnectorAssembly)this.assemblies[assembly.FullName.ToLowerInvariant()];
				if (connectorAssembly != null)
				{
					ConnectorAssembly result = connectorAssembly;
					return result;
				}
				connectorAssembly = new ConnectorAssembly(assembly);
				this.assemblies[assembly.FullName.ToLowerInvariant()] = connectorAssembly;
			}
			System.Type typeFromHandle = typeof(ITextSource);
			System.Type typeFromHandle2 = typeof(IPathResolver);
			System.Type typeFromHandle3 = typeof(IStringEvaluator);
			System.Type typeFromHandle4 = typeof(IFormatter);
			System.Type typeFromHandle5 = typeof(IValueHolder);
			System.Type[] array = new System.Type[0];
			try
			{
				array = assembly.GetExportedTypes();
			}
			catch (System.Reflection.ReflectionTypeLoadException ex)
			{
				// On a partial load failure, the types that did load are kept. Types that failed
				// to load appear as null entries, which the loop skips.
				array = ex.Types;
			}
			catch (System.Exception)
			{
				lock (this.syncRoot)
				{
					// Any other failure removes the new entry so that a later call can try the
					// assembly again, then rethrows.
					this.assemblies.Remove(assembly.FullName.ToLowerInvariant());
				}
				throw;
			}
			System.Type[] array2 = array;
			for (int i = 0; i < array2.Length; i++)
			{
				System.Type type = array2[i];
				if (type != null)
				{
					System.Type candidate = type;
					// Abstract types and interfaces cannot be instantiated, so they are left out.
					if (!candidate.IsAbstract && !candidate.IsInterface)
					{
						// The checks are independent, so a class implementing two interfaces is
						// registered under both kinds.
						if (typeFromHandle.IsAssignableFrom(type))
						{
							this.Register(type, this.textSources);
							connectorAssembly.AddType(type, 1);
						}
						if (typeFromHandle2.IsAssignableFrom(type))
						{
							this.Register(type, this.pathResolvers);
							connectorAssembly.AddType(type, 2);
						}
						if (typeFromHandle3.IsAssignableFrom(type))
						{
							this.Register(type, this.evaluators);
							connectorAssembly.AddType(type, 3);
						}
						if (typeFromHandle4.IsAssignableFrom(type))
						{
							this.Register(type, this.formatters);
							connectorAssembly.AddType(type, 4);
						}
						if (typeFromHandle5.IsAssignableFrom(type))
						{
							this.Register(type, this.valueHolders);
							connectorAssembly.AddType(type, 5);
						}
					}
				}
			}
			return connectorAssembly;
		}

		public ConnectorAssembly FindLoaded(System.Reflection.AssemblyName name)
		{
			ConnectorAssembly result;
			if (name == null)
			{
				result = null;
			}
			else
			{
				lock (this.syncRoot)
				{
					result = (ConnectorAssembly)this.assemblies[name.FullName.ToLowerInvariant()];
				}
			}
			return result;
		}

		public TypeTarget Find(string name, int kind)
		{
			TypeTarget unused = new TypeTarget();
			// Kinds 1 to 5 each select an index; any other kind returns null.
			switch (kind)
			{
			case 1:
				return this.FindFirst(name, this.textSources);
			case 2:
				return this.FindFirst(name, this.pathResolvers);
			case 3:
				return this.FindFirst(name, this.evaluators);
			case 4:
				return this.FindFirst(name, this.formatters);
			case 5:
				return this.FindFirst(name, this.valueHolders);
			default:
				return null;
			}
		}

		private TypeTarget FindFirst(string name, ConnectorRegistry.KindIndex index)
		{
			IList<TypeTarget> iList;
			lock (index.GetLock())
			{
				iList = index.Get(name);
				if ((iList == null || iList.Count == 0))
				{
					TypeTarget result = null;
					return result;
				}
			}
			// When several targets share a name, the one registered first is returned.
			return iList[0];
		}

		private void Register(System.Type type, ConnectorRegistry.KindIndex index)
		{
			lock (index.GetLock())
			{
				// Exceptions raised while indexing are discarded, so the scan moves on to the next
				// type.
				try
				{
					TypeTarget target = new TypeTarget();
					target.TargetType = type;
					index.Add(target);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Maps string keys to lists of TypeTarget for one kind. A target is entered under several
		/// keys, and a key shared by several targets collects all of them in insertion order.
		/// </summary>
		private sealed class KindIndex
		{
			private int kind;
			private System.Collections.Hashtable entries = new System.Collections.Hashtable();
			private object lockObject = new object();

			public KindIndex(int indexKind)
			{
				this.kind = indexKind;
			}

			public void Add(TypeTarget target)
			{
				if (target.TargetType != null)
				{
					string assemblyQualifiedName = target.TargetType.AssemblyQualifiedName;
					string fullName = target.TargetType.FullName;
					string @namespace = target.TargetType.Namespace;
					// Each type is stored under its FullName and under a key that TextUtil2.I
					// builds from the namespace, a dot, the simple name and this index's kind. For
					// nested types FullName contains '+', while the second form uses only the
					// inner name.
					this.AddEntry(fullName, target);
					string key = TextUtil2.I(@namespace + "." + target.TargetType.Name, this.kind);
					this.AddEntry(key, target);
				}
				// Targets that carry both a reference and an identifier also get keys built from
				// those two values.
				if ((target.identifier != null && target.reference != null))
				{
					string text = target.reference + "." + target.identifier;
					string text2 = TextUtil2.U(target.reference, target.identifier);
					this.AddEntry(text2, target);
					string key = TextUtil2.I(text2, this.kind);
					this.AddEntry(key, target);
				}
			}

			public IList<TypeTarget> Get(string key)
			{
				return this.Lookup(key);
			}

			private void AddEntry(string key, TypeTarget target)
			{
				IList<TypeTarget> iList = this.Lookup(key);
				if (iList == null)
				{
					// The list for a key is created the first time that key is used.
					iList = new System.Collections.Generic.List<TypeTarget>();
					this.entries[key] = iList;
				}
				iList.Add(target);
			}

			private IList<TypeTarget> Lookup(string key)
			{
				return (IList<TypeTarget>)this.entries[key];
			}

            public object GetLock()
            {
                return this.lockObject;
            }
		}
	}
}
