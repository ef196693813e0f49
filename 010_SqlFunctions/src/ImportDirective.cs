/*
 * Parses an import element into unevaluated lib, ns and prefix values when the tree is built. At
 * request time it finds the library file and passes it, with the evaluated namespace and prefix,
 * to the request context. Because values are evaluated in Visit, each request can produce a
 * different library path. Compiling to code is always rejected through the builder's NotSupported.
 */
using System;

namespace SqlFunctions
{
	
	
	/// <summary> Instances are nodes in the abstract syntax tree that represents an mirorel script.
	/// </summary>
	internal sealed class ImportDirective : IDocumentVisitor
	{
		
		internal static KeywordDefinition ImportSpec = new KeywordDefinition("import", "mirorel:import", "api:import", "arc:import", new string[]{});
		
		protected internal ElementNode context;
		private AttributeValue lib;
		private AttributeValue ns;
		private AttributeValue prefix;
		
		private string tagName = null;
		private string workingPath = null;
		
		public ImportDirective(ElementNode element)
		{
			this.context = element;
			
			this.tagName = ImportDirective.ImportSpec.ResolveName(element);
			// The working path is captured from the element at parse time. Visit later uses it as
			// the last base directory tried for lib.
			this.workingPath = this.context.cgq.w;
			StatementFactory.Create(element.K());
			
			IValueSource attrs = this.context.cgh.x();
			while (attrs.YO())
			{
				AttributeNode attr = (AttributeNode) attrs.Yi();
				string name = attr.J();
				string value_Renamed = attr.q();
				
				if (StringUtil2.J(name, "lib"))
				{
					this.lib = new AttributeValue(value_Renamed, this.context);
				}
				else if (StringUtil2.J(name, "prefix"))
				{
					this.prefix = new AttributeValue(value_Renamed, this.context);
				}
				else if (StringUtil2.J(name, "ns"))
				{
					this.ns = new AttributeValue(value_Renamed, this.context);
				}
				else
				{
					throw new ScriptException(this.GetName(), "Unknown attribute " + name + ".", this.context);
				}
			}
			
			if (this.lib == null)
			{
				throw new ScriptException(this.GetName(), "Attribute 'lib' must be specified for " + this.GetName() + ".", this.context);
			}
			
			// ns may appear without prefix, but prefix without ns is rejected. lib is the only
			// attribute that is always required.
			if ((this.prefix != null) && (this.ns == null))
			{
				throw new ScriptException(this.GetName(), "Attribute 'ns' must be specified with the 'prefix' attribute in " + this.GetName() + ".", this.context);
			}
		}
		
		public void Visit(RequestContext mv)
		{
			string lib = this.lib.a(mv);
			// The loop body runs at most once and serves only as a block that break can leave.
			// Candidates are tried in a fixed order, each as given and then with .dll appended,
			// and the first one StringUtil.b accepts replaces lib.
			while (!StringUtil.XD(lib))
			{
				// resolve relative path
				string tmpPath = StringUtil.h(mv.bwj.bqy, lib);
				if (StringUtil.b(tmpPath))
				{
					lib = tmpPath;
					break;
				}
				
				if (StringUtil.b(tmpPath + ".dll"))
				{
					lib = tmpPath + ".dll";
					break;
				}
				
				// Only a lib that contains '~' gets the TextUtil2.mw rewrite as an extra
				// candidate, tried before the working path.
				if (lib.IndexOf('~') != - 1)
				{
					tmpPath = TextUtil2.mw(mv, lib);
					if (StringUtil.b(tmpPath))
					{
						lib = tmpPath;
						break;
					}
					
					if (StringUtil.b(tmpPath + ".dll"))
					{
						lib = tmpPath + ".dll";
						break;
					}
				}
				
				tmpPath = StringUtil.h(this.workingPath, lib);
				if (StringUtil.b(tmpPath))
				{
					lib = tmpPath;
					break;
				}
				
				if (StringUtil.b(tmpPath + ".dll"))
				{
					lib = tmpPath + ".dll";
					break;
				}
				
				// If no candidate is accepted, lib is passed on unchanged. For example, "mylib"
				// stays "mylib" rather than failing at this point.
				break;
			}
			
			// An absent ns or prefix is passed as null, not as an empty string.
			mv.n().DE(lib, (this.ns != null)?this.ns.a(mv):null, (this.prefix != null)?this.prefix.a(mv):null);
		}
		
		public string GetName()
		{
			string name = this.tagName;
			return name;
		}
		
		public void Compile(CodeBuilder w)
		{
			w.NotSupported(this.GetName());
		}
	}
}
