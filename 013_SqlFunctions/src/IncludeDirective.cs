/*
 * Implements the include keyword. The constructor reads the file/document, resolvelocal and
 * language attributes and rejects any other attribute. When resolvelocal is set and no language is
 * given, it loads the target at parse time and gives its meta to the parent node. At run time,
 * Include evaluates the file template and gets a unit through LoadUnit. It attaches that unit
 * while the unit's meta sits on the session include stack. When language is set, execution does
 * nothing, and ReadSource returns the file's text instead.
 */
using System;

namespace SqlFunctions
{
	/// <summary>
	/// represent include tag in RSE, can be used to include a block of code in the code.
	/// </summary>
	internal sealed class IncludeDirective : IDataBinding
	{
		private ScriptNode node;
		private FormatTemplate file;
		private string keywordName = null;
		/// <summary>
		/// Shared by LoadUnit, which stores units under the requested file name, and ReadSource,
		/// which stores text under the resolved path; entries live as long as this instance.
		/// </summary>
		private PropertyMap cache = new PropertyMap();
		private string language = null;
		private string baseDirectory = null;

		static IncludeDirective()
		{
			Definition = new KeywordScope("include", "mirorel:include", "api:include", "arc:include", new String[] {
			});
		}

		public IncludeDirective(ScriptNode parse)
		{
			this.node = parse;
			this.keywordName = IncludeDirective.Definition.QualifiedName(parse);
			this.baseDirectory = this.node.Document.Directory;
			bool resolveLocal = false;
			for (IObjectHolder attrs = this.node.Attributes.Iterate(); attrs.IsDirty(); ) {
				TagAttribute attr = (TagAttribute)attrs.GetObject();
				string key = attr.GetName();
				string value = attr.GetValue();
				// Names match by prefix, so "filename" also counts as file. The file and document
				// checks ignore case, but resolvelocal and language are compared case-sensitively.
				if (key.ToLower().StartsWith("file") || key.ToLower().StartsWith("document")) {
					this.file = new FormatTemplate(value, this.node);
				}
				else if (key.StartsWith("resolvelocal")) {
					if (value.ToLower().Equals("true")) {
						resolveLocal = true;
					}
				}
				else if (key.StartsWith("language")) {
					this.language = value;
				}
				else {
					throw new ParseFailure(this.GetKeywordName(), "Unknown attribute " + key + ".", this.node);
				}
			}
			// An empty file attribute counts as missing, because the template's text is compared
			// with "".
			if (this.language != null && (this.file == null || this.file.ToString().Equals(""))) {
				throw new ParseFailure(this.GetKeywordName(), "The file to be included must be specified when language is set.", this.node);
			}
			// A parse-time load has no request and passes isFromSpec, so the document directory
			// becomes the lookup directory. The parent's Meta is replaced only if a unit comes
			// back.
			if (resolveLocal && this.language == null && this.file != null) {
				IMetaProvider unit = this.LoadUnit(null, this.file.ToString(), true);
				if (unit != null) {
					this.node.GetParent().Meta = unit.GetMeta();
				}
			}
		}

		internal static KeywordScope Definition;

		public void Execute2(RequestContext request)
		{
			// With a language set, nothing is attached; callers read the content through
			// ReadSource.
			if (this.language != null) {
				return;
			}
			request.SetDepth(this.node.Depth);
			request.NotifyBegin(this);
			try {
				try {
					IncludeDirective.Include(this, request);
				}
				catch (DetailedException ex) {
					request.ReportError(this, ex);
					throw;
				}
			}
			finally {
				request.NotifyEnd(this);
			}
		}

		public static void Include(IncludeDirective owner, RequestContext request)
		{
			if (owner.language != null) {
				return;
			}
			string fileName = owner.file.Evaluate(request);
			IMetaProvider include_unit = owner.LoadUnit(request, fileName, false);
			if (include_unit != null) {
				// The check runs before the push, so at most 201 entries can stack up before
				// nesting fails as a presumed circular reference.
				if (request.Session.IncludeStack.Count() > 200) {
					throw new ParseFailure(owner.GetKeywordName(), "Unable to include file because scripts circular references.", owner.node);
				}
				// Popping in finally keeps the stack balanced even when Attach throws.
				request.Session.IncludeStack.Push(include_unit.GetMeta());
				try {
					include_unit.Attach(request);
				}
				finally {
					request.Session.IncludeStack.Pop();
				}
			}
		}

		public string GetLanguage()
		{
			return this.language;
		}

		public string ReadSource()
		{
			// The path is resolved against the document directory without a request, so it does
			// not depend on the current request.
			string path = MelmeTroUtils.ResolvePathWithBase(null, this.baseDirectory, this.file.ToString());
			if (this.cache.ContainsKey(path)) {
				return (string)this.cache.GetValue(path);
			} else {
				string content = null;
				try {
					content = MelmeTroUtils.ReadFile((ISchemaEditor)null, path);
				}
				catch (DetailedException ex) {
					throw new ParseFailure(this.GetKeywordName(), "Unable to read the file specified in include." + ExceptionFormatter.Format(ex), this.node);
				}
				this.cache.ReplaceValue(path, content);
				return content;
			}
		}

		/// <returns> null if the object not exists. </returns>
		private IMetaProvider LoadUnit(RequestContext request, string fileName, bool isFromSpec)
		{
			try {
				string fileNameBak = fileName;
				string key = fileName;
				// A hit returns before any path resolution, so the same unresolved name always
				// yields the first unit loaded for it.
				if (this.cache.ContainsKey(key)) {
					return (IMetaProvider)this.cache.GetValue(key);
				}
				if (fileName != null && !fileName.Equals("")) {
					string cur_catalog = this.baseDirectory;
					if (fileName.StartsWith("compiled://")) {
						fileName = fileName.Substring("compiled://".Length);
					}
					// A name containing ~ is resolved by ResolvePath, and that result also becomes
					// the fallback name for TryGetItem. Other names are combined with the document
					// directory.
					if (fileName.IndexOf('~') != -1) {
						fileNameBak = fileName = MelmeTroUtils.ResolvePath(request, fileName);
					} else {
						if (cur_catalog != null) {
							fileName = MelmeTroUtils.ResolvePathWithBase(request, cur_catalog, fileName);
						}
					}
					string strExactName = fileName;
					string strRelName = MelmeTroUtils.GetDirectoryPath(fileName);
					// Parse-time loads use the document directory rather than the included file's
					// own directory.
					if (isFromSpec)
						strRelName = cur_catalog;
					IMetaProvider obj = null;
					// Lookup order is OpenResource (skipped when feature flag 1 is set), then
					// TryGetItem, then OpenResource again, and finally a fresh parse.
					if (!FeatureFlags.IsSet(1)) {
						obj = MelmeTroUtils.OpenResource(request, strExactName, strRelName);
					}
					if (obj == null) {
						obj = MelmeTroUtils.TryGetItem(request, fileName, this.baseDirectory, fileNameBak);
					}
					if (obj == null) {
						obj = MelmeTroUtils.OpenResource(request, strExactName, strRelName);
					}
					if (obj == null) {
						ScriptParser cunit = new ScriptParser(strExactName, strRelName);
						cunit.Parse();
						obj = cunit;
					}
					// Only freshly parsed trees are grafted under this node; units from the other
					// lookups are not.
					if (obj is ScriptParser && this.node != null) {
						ScriptNode tree = ((ScriptParser)obj).rootNode;
						this.node.AddChild(tree);
						tree.SetParent(this.node);
					}
					this.cache.ReplaceValue(key, obj);
					return obj;
				}
			}
			catch (Exception ex) {
				throw new ParseFailure(this.GetKeywordName(), "Could not include file " + fileName + ". " + ExceptionFormatter.Format(ex), this.node);
			}
			// Reached only for a null or empty name.
			return null;
		}

		public string GetKeywordName()
		{
			return this.keywordName;
		}

		public void Serialize(CodeBuilder seq)
		{
			if (seq is DefaultCodeBuilder) {
				SerializeCode((DefaultCodeBuilder)seq);
			}
			else {
				seq.Unsupported(this.GetKeywordName());
			}
		}

		private void SerializeCode(DefaultCodeBuilder code)
		{
			if (this.node != null) {
				code.WriteSource(this.node).NewLine();
			}
			code.Write("MIRORELIncludeKeyWord").Write(".Exec(");
			// The working directory is passed as the literal expression text
			// "getWorkingDirectory()", not as its value.
			code.WriteConstructorCall("MIRORELIncludeKeyWord", new object[] { this.GetKeywordName(), this.file, this.language, "getWorkingDirectory()" }).Write(", ");
			code.WriteContext().Write(")").EndStatement();
		}
	}
}
