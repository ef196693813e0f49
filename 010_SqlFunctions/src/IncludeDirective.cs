/*
 * Runs another script at the position of an include element, resolving its file against the
 * element's working path and caching each resolved script by file value. The constructor validates
 * attributes and, when resolvelocal is set, resolves the script right away. Visit and Process
 * resolve at request time and run the script between calls to mv.bwj.c.d and c.x. When language is
 * set, Visit does nothing, and the node instead exposes its language and the file's text through
 * GetLanguage and GetContent.
 */
using System;

namespace SqlFunctions
{
	
	/// <summary> Instances are nodes in the abstract syntax tree that represents an mirorel script. A include element references an external file to be included at the position in the document where the element occurs.
	/// 
	/// Conditions:
	/// If language is specified, file must be specified.
	/// file can be specified with 'compiled://'.
	/// </summary>
	internal sealed class IncludeDirective : IDocumentVisitor
	{
		
		internal static KeywordDefinition IncludeSpec = new KeywordDefinition("include", "mirorel:include", "api:include", "arc:include", new string[]{});
		
		private ElementNode element;
		
		private string tagName = null;
		
		/// <summary>
		/// One cache holds two kinds of entry: resolved scripts keyed by the raw file value, and
		/// file text keyed by the resolved path.
		/// </summary>
		private ColumnCollection cache = new ColumnCollection();
		
		private string language = null;
		
		private AttributeValue file;
		
		private string workingPath = null;
		
		public IncludeDirective(ElementNode element)
		{
			this.element = element;
			this.tagName = IncludeDirective.IncludeSpec.ResolveName(element);
			workingPath = this.element.cgq.w;
			bool resolvelocal = false;
			
			IValueSource attrs = this.element.cgh.x();
			while (attrs.YO())
			{
				AttributeNode attr = (AttributeNode) attrs.Yi();
				string name = attr.J();
				string value_Renamed = attr.q();
				
				if (name.ToUpper().StartsWith("file".ToUpper()) || name.ToUpper().StartsWith("document".ToUpper()))
				{
					this.file = new AttributeValue(value_Renamed, this.element);
				}
				else if (name.StartsWith("resolvelocal"))
				{
					if (value_Renamed.ToUpper().Equals("true".ToUpper()))
					{
						resolvelocal = true;
					}
				}
				else if (name.StartsWith("language"))
				{
					this.language = value_Renamed;
				}
				else
				{
					throw new ScriptException(this.GetName(), "Unknown attribute " + name + ".", this.element);
				}
			}
			
			// file.ToString() is the unevaluated attribute text, so an empty attribute fails here
			// just as a missing one does.
			if (this.language != null && (this.file == null || this.file.ToString().Equals("")))
			{
				throw new ScriptException(this.GetName(), "The file to be included must be specified when language is set.", this.element);
			}
			
			// Early resolution passes a null context and uses the working path as the script
			// directory. When a script is found, its run info is stored on element.K().
			if (resolvelocal && (this.language == null) && (this.file != null))
			{
				IValueHolder script = ResolveScript(null, this.file.ToString(), true);
				if (script != null)
				{
					this.element.K().cgp = script.GetRunInfo();
				}
			}
		}
		
		public void  Visit(RequestContext mv)
		{
			// With language set, Visit produces nothing, and the file is reachable only through
			// GetContent.
			if (this.language == null)
			{
				mv.eG(this.element.P);
				mv.o(this);
				
				try
				{
					Process(this, mv);
				}
				catch (LogException ex)
				{
					mv.F((IDocumentVisitor) this, ex);
					throw;
				}
				finally
				{
					mv.G(this);
				}
			}
		}
		
		public static void  Process(IncludeDirective include, RequestContext mv)
		{
			if (include.language == null)
			{
				IValueHolder script = include.ResolveScript(mv, include.file.a(mv), false);
				if (script != null)
				{
					// When mv.bwj.c.l() exceeds 200, the include is refused as circular before the
					// script runs.
					if (mv.bwj.c.l() > 200)
					{
						throw new ScriptException(include.GetName(), "Unable to include file because scripts circular references.", include.element);
					}
					mv.bwj.c.d(script.GetRunInfo());
					// c.x sits in finally so that every c.d call is followed by c.x, even when Run
					// throws.
					try
					{
						script.Run(mv);
					}
					finally
					{
						mv.bwj.c.x();
					}
				}
			}
		}
		
		public string GetLanguage()
		{
			string language = this.language;
			return language;
		}
		
		public string GetContent()
		{
			// The path is resolved with a null context and read with TextUtil2.F only once. Later
			// calls for the same path return the cached text.
			string path = TextUtil2.r((RequestContext) null, workingPath, this.file.ToString());
			string content;
			if (cache.ContainsKey(path))
			{
				content = (string) cache.W(path);
			}
			else
			{
				string text = null;
				try
				{
					text = TextUtil2.F((IScriptContext) null, path);
				}
				catch (LogException ex)
				{
					throw new ScriptException(this.GetName(), "Unable to read the file specified in include." + ExceptionFormatter.T(ex), this.element);
				}
				cache.o(path, text);
				content = text;
			}
			return content;
		}
		
		private IValueHolder ResolveScript(RequestContext mv, string file_Renamed, bool resolveLocal)
		{
			try
			{
				string homePath = file_Renamed;
				string key = file_Renamed;
				if (cache.ContainsKey(key))
				{
					return (IValueHolder) cache.W(key);
				}
				
				if (!(file_Renamed == null || file_Renamed.Equals("")))
				{
					string workingPath = this.workingPath;
					
					if (file_Renamed.StartsWith("compiled://"))
					{
						file_Renamed = StringUtil2.d(file_Renamed, "compiled://".Length);
					}
					
					if (file_Renamed.IndexOf('~') != - 1)
					{
						// For a '~' path, the rewritten value also becomes homePath, which
						// TextUtil2.e receives. Otherwise homePath stays the raw file value.
						homePath = file_Renamed = TextUtil2.mw(mv, file_Renamed);
					}
					else if (workingPath != null)
					{
						file_Renamed = TextUtil2.r(mv, workingPath, file_Renamed);
					}
					
					string scriptPath = file_Renamed;
					string scriptDir = TextUtil2.K(file_Renamed);
					// resolveLocal makes the element's working path the script directory, instead
					// of the directory TextUtil2.K derives from the file.
					if (resolveLocal)
					{
						scriptDir = workingPath;
					}
					
					IValueHolder script = null;
					// Lookup order: when FeatureFlags.o(1) is false, TextUtil2.p is tried first.
					// Then TextUtil2.e is tried, then TextUtil2.p again (its only attempt when the
					// flag is true). Finally a new ScriptRunner is loaded from the file.
					if (!FeatureFlags.o(1))
					{
						script = TextUtil2.p(mv, scriptPath, scriptDir);
					}
					if (script == null)
					{
						script = TextUtil2.e(mv, file_Renamed, this.workingPath, homePath);
					}
					if (script == null)
					{
						script = TextUtil2.p(mv, scriptPath, scriptDir);
					}
					if (script == null)
					{
						ScriptRunner script_IMP_0 = new ScriptRunner(scriptPath, scriptDir);
						script_IMP_0.LoadScript();
						script = script_IMP_0;
					}
					
					// For a ScriptRunner, its root element and this include element are linked in
					// both directions through element.a and root.I.
					if (script is ScriptRunner)
					{
						if (this.element != null)
						{
							ElementNode root = ((ScriptRunner) script).rootElement;
							this.element.a(root);
							root.I(this.element);
						}
					}
					
					// The script is cached under the original key, so later calls with the same
					// file value skip all resolution.
					cache.o(key, script);
					return script;
				}
			}
			catch (Exception ex)
			{
				// Any failure during resolution is rethrown as a ScriptException that names the
				// file value as far as it had been resolved.
				throw new ScriptException(this.GetName(), "Could not include file " + file_Renamed + ". " + ExceptionFormatter.T(ex), this.element);
			}
			// This is reached only for a null or empty file value, and both callers treat the null
			// result as nothing to run.
			return null;
		}
		
		public string GetName()
		{
			string name = this.tagName;
			return name;
		}
		
		public void  Compile(CodeBuilder w)
		{
			if (w is DefaultCodeBuilder)
			{
				CompileDefault((DefaultCodeBuilder) w);
			}
			else
			{
				w.NotSupported(this.GetName());
			}
		}
		
		private void  CompileDefault(DefaultCodeBuilder vst)
		{
			if (element != null)
			{
				vst.AppendRaw(element).NewLine();
			}
			vst.Append("MIRORELIncludeKeyWord").Append(".Exec(");
			// Compared with includec, the generated Exec call also passes the language attribute
			// before the getWorkingDirectory() expression and the context argument.
			vst.AppendInvocation("MIRORELIncludeKeyWord", new object[]{this.GetName(), file, language, "getWorkingDirectory()"}).Append(", ");
			vst.AppendContext().Append(")").EndStatement();
		}
	}
}
