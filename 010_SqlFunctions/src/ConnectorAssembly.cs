/*
 * Wraps one loaded assembly as a connector source. It records the connector types found in it,
 * looks up candidate types by name and kind, and reads the assembly's identity attributes into an
 * ExecutionOptions. AddType appends to the list that GetConnectors returns directly, so callers
 * see later additions. FindType checks whether a named type implements the interface for the
 * requested kind and caches each answer, null included, in typeCache. FindConnector needs a
 * non-null assembly from the constructor and throws a LogException otherwise.
 */
using System.Collections;
using System.Collections.Generic;

namespace SqlFunctions
{
	internal sealed class ConnectorAssembly : IPathNodeWithLink, IPathNode
	{
		private System.Reflection.Assembly assembly = null;

        public IList<ColumnSpec2> GetConnectors()
        {
            // Returns the live list, not a copy, so later AddType calls and any changes made by
            // the caller are shared.
            return connectors;
        }

        private IList<ColumnSpec2> connectors = new System.Collections.Generic.List<ColumnSpec2>();
		/// <summary>
		/// Keyed by the kind followed by the type name; the values are TypeTarget instances or
		/// null.
		/// </summary>
		private System.Collections.Hashtable typeCache = new System.Collections.Hashtable();

		public ConnectorAssembly(System.Reflection.Assembly source)
		{
			this.assembly = source;
		}

		public ExecutionOptions FindConnector()
		{
			ExecutionOptions options;
			if (this.assembly != null)
			{
				options = this.ReadAssemblyInfo(this.assembly);
			}
			else
			{
				throw new LogException("mirorel:internal_error", "The MelmeTro type finder failed to locate the connector.");
			}
			return options;
		}

		/// <summary>
		/// The registry calls this once for each connector interface a type implements, so one type
		/// can appear several times with different kinds.
		/// </summary>
		public void AddType(System.Type type, int kind)
		{
			ColumnSpec2 spec = default(ColumnSpec2);
			spec.g = TextUtil2.I(type.FullName, kind);
			spec.f = type.FullName;
			spec.j = type.AssemblyQualifiedName;
			spec.T = kind;
			spec.L = type;
			this.connectors.Add(spec);
		}

		/// <summary>
		/// Always returns null; this node resolves no child assemblies.
		/// </summary>
		public IPathNode LoadAssembly(string name)
		{
			IPathNode result = null;
			return result;
		}

		public TypeTarget FindType(string typeName, int kind)
		{
			// The kind is prefixed to the name, so kind 2 with "A.B" gives the key "2A.B", and
			// each kind is cached separately.
			string key = kind + typeName;
			TypeTarget target;
			System.Type type;
			TypeTarget result;
			if (this.typeCache.ContainsKey(key))
			{
				result = (this.typeCache[key] as TypeTarget);
			}
			else
			{
				target = null;
				if (this.assembly != null)
				{
					type = this.assembly.GetType(typeName);
					bool skip;
					if (type != null)
					{
						// Kinds 1 to 4 each require one interface. Any other kind, including 5,
						// never matches, so the lookup yields null.
						bool matches = (kind == 1 && type.GetInterface(typeof(ITextSource).FullName) != null)
							|| (kind == 2 && type.GetInterface(typeof(IPathResolver).FullName) != null)
							|| (kind == 3 && type.GetInterface(typeof(IStringEvaluator).FullName) != null)
							|| (kind == 4 && type.GetInterface(typeof(IFormatter).FullName) != null);
						skip = !matches;
					}
					else
					{
						skip = true;
					}
					if (!skip)
					{
						target = new TypeTarget();
						target.TargetType = type;
					}
				}
				// A null result is cached too, so a failed lookup is not repeated for the same
				// key.
				this.typeCache[key] = target;
				result = target;
			}
			return result;
		}

		private ExecutionOptions ReadAssemblyInfo(System.Reflection.Assembly source)
		{
			object[] attributes = source.GetCustomAttributes(true);
			ExecutionOptions info = new ExecutionOptions();
			info.Scope = source.GetName().Version.ToString();
			object[] items = attributes;
			for (int index = 0; index < items.Length; index++)
			{
				object obj = items[index];
				// Matching relies on each attribute's ToString returning its full type name, which
				// is the default for attributes that do not override it.
				if (obj.ToString().Equals("System.Reflection.AssemblyCompanyAttribute"))
				{
					info.Name = ((System.Reflection.AssemblyCompanyAttribute)obj).Company;
				}
				else
				{
					if (obj.ToString().Equals("System.Reflection.AssemblyConfigurationAttribute"))
					{
						info.Value = ((System.Reflection.AssemblyConfigurationAttribute)obj).Configuration;
					}
					else
					{
						if (obj.ToString().Equals("System.Reflection.AssemblyTitleAttribute"))
						{
							info.Format = ((System.Reflection.AssemblyTitleAttribute)obj).Title;
						}
						else
						{
							if (obj.ToString().Equals("System.Reflection.AssemblyDescriptionAttribute"))
							{
								info.Prefix = ((System.Reflection.AssemblyDescriptionAttribute)obj).Description;
							}
							else
							{
								if (obj.ToString().Equals("System.Reflection.AssemblyProductAttribute"))
								{
									info.Filter = ((System.Reflection.AssemblyProductAttribute)obj).Product;
								}
								else
								{
									if (obj.ToString().Equals("System.Reflection.AssemblyCopyrightAttribute"))
									{
										info.Label = ((System.Reflection.AssemblyCopyrightAttribute)obj).Copyright;
									}
									else
									{
										if (obj.ToString().Equals("MelmeTro.ConnectorAttribute"))
										{
											// The connector attribute's values are read by
											// property name through reflection. A missing property
											// or a null value leaves the corresponding field
											// unchanged.
											System.Reflection.PropertyInfo property = obj.GetType().GetProperty("Keywords");
                                            string text = "";
											if (property != null)
											{
												text = (string)property.GetValue(obj, null);
											}
											if (text != null)
											{
												info.Source = text;
											}
											property = obj.GetType().GetProperty("URL");
                                            string text2 = "";
											if (property != null)
											{
												text2 = (string)property.GetValue(obj, null);
											}
											if (text2 != null)
											{
												info.Mode = text2;
											}
											property = obj.GetType().GetProperty("Platforms");
                                            string text3 = "";
											if (property != null)
											{
												text3 = (string)property.GetValue(obj, null);
											}
											if (text3 != null)
											{
												info.Tag = text3;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// If reading the location fails, the simple assembly name fills both fields.
			try
			{
				info.Kind = source.Location;
				// Target holds only the lower-cased file name, so a location ending in "Conn.dll"
				// gives "conn.dll".
				info.Target = System.IO.Path.GetFileName(source.Location).ToLower();
			}
			catch (System.Exception)
			{
				info.Kind = source.GetName().Name;
				info.Target = source.GetName().Name;
			}
			return info;
		}
	}
}
