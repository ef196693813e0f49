/*
 * Defines three keyword handlers. MissingDirective fills the inherited IfKeyword fields from the
 * attr, action and item attributes and fixes the operator to "null". LibraryImportDirective checks
 * lib, prefix and ns at parse time. At run time it resolves a relative library path against
 * several directories and hands it to the request handler's ImportLibrary. IncludeTextDirective
 * streams a file to the request's output as UTF-8 text, reporting DetailedException before
 * rethrowing it.
 */
using System;

namespace SqlFunctions
{
	internal sealed class MissingDirective : IfKeyword
	{
		private string keywordName = null;

		static MissingDirective()
		{
			// Besides the main name, the keyword answers to the aliases "notexists" and "null".
			Definition = new KeywordScope("notexist", "mirorel:notexist", "api:notexist", "arc:notexist", new String[] {
				"notexists", "null"
			});
		}

		public MissingDirective(ScriptNode parse)
		{
			this.node = parse;
			this.keywordName = MissingDirective.Definition.QualifiedName(parse);
			// This keyword never has an else branch.
			this.elseBranch = null;
			for (IObjectHolder attrs = this.node.Attributes.Iterate(); attrs.IsDirty(); ) {
				TagAttribute attr = (TagAttribute)attrs.GetObject();
				string key = attr.GetName();
				string value = attr.GetValue();
				// Each attribute name must match exactly, ignoring case; any other name aborts
				// parsing.
				if (StringSlicer.EqualsIgnoreCase(key, "attr")) {
					this.attribute = new FormatTemplate(value, this.node);
				}
				else if (StringSlicer.EqualsIgnoreCase(key, "action")) {
					this.action = value;
				}
				else if (StringSlicer.EqualsIgnoreCase(key, "item")) {
					this.item = new FormatTemplate(value, this.node);
				}
				else {
					throw new ParseFailure(this.keywordName, "Unknown attribute " + key + ".", this.node);
				}
			}
			// The operator is always "null", whatever attributes were given.
			this.operatorName = "null";
			// Either attr or item is enough to pass this check.
			if (this.attribute == null && this.item == null) {
				throw new ParseFailure(this.keywordName, "Attribute 'attr' must be specified for " + this.keywordName + ".", this.node);
			}
		}

		internal static KeywordScope Definition;

		public override string GetKeywordName()
		{
			return this.keywordName;
		}
	}

	/// <summary>
	/// represent import tag in RSE.
	/// </summary>
	internal sealed class LibraryImportDirective : IDataBinding
	{
		private FormatTemplate library;
		protected internal ScriptNode context;
		private FormatTemplate namespaceName;
		private FormatTemplate prefix;
		private String keywordName = null;
		private String baseDirectory = null;

		static LibraryImportDirective()
		{
			Definition = new KeywordScope("import", "mirorel:import", "api:import", "arc:import", new String[] {
			});
		}

		public LibraryImportDirective(ScriptNode parse)
		{
			this.context = parse;
			this.keywordName = LibraryImportDirective.Definition.QualifiedName(parse);
			this.baseDirectory = this.context.Document.Directory;
			OperationFactory.Create(parse.GetParent());
			for (IObjectHolder attrs = this.context.Attributes.Iterate(); attrs.IsDirty(); ) {
				TagAttribute attr = (TagAttribute)attrs.GetObject();
				string key = attr.GetName();
				string value = attr.GetValue();
				if (StringSlicer.EqualsIgnoreCase(key, "lib")) {
					this.library = new FormatTemplate(value, this.context);
				}
				else if (StringSlicer.EqualsIgnoreCase(key, "prefix")) {
					this.prefix = new FormatTemplate(value, this.context);
				}
				else if (StringSlicer.EqualsIgnoreCase(key, "ns")) {
					this.namespaceName = new FormatTemplate(value, this.context);
				}
				else {
					throw new ParseFailure(this.GetKeywordName(), "Unknown attribute " + key + ".", this.context);
				}
			}
			if (this.library == null) {
				throw new ParseFailure(this.GetKeywordName(), "Attribute 'lib' must be specified for " + this.GetKeywordName() + ".", this.context);
			}
			// ns may appear alone, but prefix requires ns.
			if (this.prefix != null && this.namespaceName == null) {
				throw new ParseFailure(this.GetKeywordName(), "Attribute 'ns' must be specified with the 'prefix' attribute in " + this.GetKeywordName() + ".", this.context);
			}
		}

		internal static KeywordScope Definition;

		public void Execute2(RequestContext request)
		{
			String libPath = this.library.Evaluate(request);
			// Rooted paths pass through unchanged. The loop body runs once, and each break ends
			// the search at the first existing file. For lib "util", the candidates are tried in
			// order: workingDir/util, workingDir/util.dll, the ~-resolved forms when ~ is present,
			// then docDir/util and docDir/util.dll. If none exists, libPath stays as evaluated.
			if (!Utilities.IsPathRooted(libPath)) {
				while (true) {
					string path = Utilities.CombinePath(request.Session.WorkingDirectory, libPath);
					if (Utilities.FileExists(path)) {
						libPath = path;
						break;
					}
					if (Utilities.FileExists(path + ".dll")) {
						libPath = path + ".dll";
						break;
					}
					if (libPath.IndexOf('~') != -1) {
						path = MelmeTroUtils.ResolvePath(request, libPath);
						if (Utilities.FileExists(path)) {
							libPath = path;
							break;
						}
						if (Utilities.FileExists(path + ".dll")) {
							libPath = path + ".dll";
							break;
						}
					}
					path = Utilities.CombinePath(this.baseDirectory, libPath);
					if (Utilities.FileExists(path)) {
						libPath = path;
						break;
					}
					if (Utilities.FileExists(path + ".dll")) {
						libPath = path + ".dll";
						break;
					}
					break;
				}
			}
			// ns and prefix are evaluated only when given; otherwise null is passed.
			request.GetHandler().ImportLibrary(libPath, (this.namespaceName != null) ? this.namespaceName.Evaluate(request) : null, (this.prefix != null) ? this.prefix.Evaluate(request) : null);
		}

		public string GetKeywordName()
		{
			return this.keywordName;
		}

		/// <summary>
		/// Imports cannot be turned into generated code, so every builder gets Unsupported.
		/// </summary>
		public void Serialize(CodeBuilder builder)
		{
			builder.Unsupported(this.GetKeywordName());
		}
	}

	/// <summary>
	/// represent includec tag in RSE, can be used to copy the content of a file to the output.
	/// </summary>
	internal sealed class IncludeTextDirective : IDataBinding
	{
		private ScriptNode node;
		private FormatTemplate file;
		private string keywordName = null;
		private string baseDirectory = null;

		public IncludeTextDirective(ScriptNode parse)
		{
			this.node = parse;
			this.keywordName = IncludeTextDirective.Definition.QualifiedName(parse);
			this.baseDirectory = this.node.Document.Directory;
			for (IObjectHolder attrs = this.node.Attributes.Iterate(); attrs.IsDirty(); ) {
				TagAttribute attr = (TagAttribute)attrs.GetObject();
				string key = attr.GetName();
				string value = attr.GetValue();
				// Names match by prefix and ignore case, so "File" and "documentPath" both set the
				// file.
				if (key.ToLower().StartsWith("file") || key.ToLower().StartsWith("document")) {
					this.file = new FormatTemplate(value, this.node);
				}
				else {
					throw new ParseFailure(this.GetKeywordName(), "Unknown attribute " + key + ".", this.node);
				}
			}
		}

		public void Execute2(RequestContext request)
		{
			request.SetDepth(this.node.Depth);
			request.NotifyBegin(this);
			try {
				try {
					IncludeTextDirective.Include(this, request);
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

		public static void Include(IncludeTextDirective owner, RequestContext request)
		{
			// Without an output stream, nothing is read and no error is raised.
			StreamWrapper slist = request.GetSource();
			if (slist == null) {
				return;
			}
			string fileName = owner.file.Evaluate(request);
			try {
				// An empty or null file name writes nothing.
				if (fileName != null && !fileName.Equals("")) {
					string cur_catalog = owner.baseDirectory;
					// Resolution works as in include: names with ~ go through ResolvePath, and
					// others are combined with the document directory.
					if (fileName.IndexOf('~') != -1) {
						fileName = MelmeTroUtils.ResolvePath(request, fileName);
					} else {
						if (cur_catalog != null) {
							fileName = MelmeTroUtils.ResolvePathWithBase(request, cur_catalog, fileName);
						}
					}
					StreamWrapper sis = null;
					try {
						IFileSystem ios = new FileStreamOpener(request);
						sis = (StreamWrapper)ios.OpenRead(fileName, "r", false);
						// The char buffer holds the most characters one full block can decode to,
						// so GetChars cannot overflow it.
						byte[] buf = new byte[10240];
						int size;
						System.Text.Decoder utf8 = System.Text.Encoding.UTF8.GetDecoder();
						char[] chars = new char[System.Text.Encoding.UTF8.GetMaxCharCount(buf.Length)];
						// Copies in 10240-byte blocks, decoded as UTF-8 before writing; a character
						// split across blocks is completed with the next block.
						while ((size = sis.ReadBlock(buf, 0, 10240)) > 0) {
							int count = utf8.GetChars(buf, 0, size, chars, 0, false);
							slist.Write(new string(chars, 0, count));
						}
						// The final flush call emits any bytes still held from an incomplete
						// sequence at the end of the file.
						int rest = utf8.GetChars(buf, 0, 0, chars, 0, true);
						if (rest > 0) {
							slist.Write(new string(chars, 0, rest));
						}
					}
					finally {
						// A failure while closing is swallowed, so it cannot hide the outcome of
						// the copy.
						try {
							if (sis != null) {
								sis.Close();
							}
						}
						catch (Exception) {
						}
					}
				}
			}
			catch (Exception ex) {
				throw new ParseFailure(owner.GetKeywordName(), "Could not include file " + fileName + ". " + ExceptionFormatter.Format(ex), owner.node);
			}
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
			code.Write("MIRORELIncludecKeyWord").Write(".Exec(");
			// Unlike include, no language is passed to the generated constructor call.
			code.WriteConstructorCall("MIRORELIncludecKeyWord", new object[] { this.GetKeywordName(), this.file, "getWorkingDirectory()" }).Write(", ");
			code.WriteContext().Write(")").EndStatement();
		}

		/// <summary>
		/// Initialized inline with no aliases, unlike the static constructors of the other
		/// keywords.
		/// </summary>
		internal static KeywordScope Definition = new KeywordScope("includec", "mirorel:includec", "api:includec", "arc:includec", new String[] {
		});
	}
}
