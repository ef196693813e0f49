/*
 * Copies an external file's bytes straight into the current output stream at the position of an
 * includec element, without running them as a script. The constructor records only the file
 * attribute and the working path. Visit wraps ReadFile in the request context's eG/o and G calls,
 * and ReadFile resolves the path, streams the content and turns failures into a ScriptException.
 * For the default code builder, Compile emits an Exec call instead.
 */
using System;

namespace SqlFunctions
{
	
	/// <summary> Instances are nodes in the abstract syntax tree that represents an mirorel script. A includec element references an external file to be included at the position in the document where the element occurs.
	/// </summary>
	internal sealed class IncludeCDirective : IDocumentVisitor
	{
		
		internal static KeywordDefinition IncludeCSpec = new KeywordDefinition("includec", "mirorel:includec", "api:includec", "arc:includec", new string[]{});
		
		private ElementNode element;
		
		private string tagName = null;
		
		private AttributeValue file;
		private string workingPath = null;
		
		
		public IncludeCDirective(ElementNode element)
		{
			this.element = element;
			this.tagName = IncludeCDirective.IncludeCSpec.ResolveName(element);
			workingPath = this.element.cgq.w;
			
			IValueSource attrs = this.element.cgh.x();
			while (attrs.YO())
			{
				AttributeNode attr = (AttributeNode) attrs.Yi();
				string name = attr.J();
				string value_Renamed = attr.q();
				
				// Names match by case-insensitive prefix, so file, FILE, filename or document all
				// set the same value, and a later match overwrites an earlier one. No attribute is
				// required here.
				if (name.ToUpper().StartsWith("file".ToUpper()) || name.ToUpper().StartsWith("document".ToUpper()))
				{
					this.file = new AttributeValue(value_Renamed, this.element);
				}
				else
				{
					throw new ScriptException(this.GetName(), "Unknown attribute " + name + ".", this.element);
				}
			}
		}
		
		public void  Visit(RequestContext wf)
		{
			wf.eG(this.element.P);
			wf.o(this);
			
			try
			{
				ReadFile(this, wf);
			}
			catch (LogException ex)
			{
				wf.F((IDocumentVisitor) this, ex);
				throw;
			}
			finally
			{
				wf.G(this);
			}
		}
		
		public static void  ReadFile(IncludeCDirective includec_Renamed, RequestContext wf)
		{
			StreamWrapper output = wf.h();
			string file;
			
			// Without an output stream, the file attribute is not even evaluated and nothing is
			// read.
			if (output != null)
			{
				file = includec_Renamed.file.a(wf);
				
				try
				{
					// A null or empty file value writes nothing and raises no error.
					if (!(file == null || file.Equals("")))
					{
						string workingPath = includec_Renamed.workingPath;
						
						// A path containing '~' is rewritten with TextUtil2.mw and the working
						// path is ignored. Otherwise, a known working path resolves the file
						// through TextUtil2.r.
						if (file.IndexOf('~') != - 1)
						{
							file = TextUtil2.mw(wf, file);
						}
						else if (workingPath != null)
						{
							file = TextUtil2.r(wf, workingPath, file);
						}
						
						StreamWrapper is_Renamed = null;
						try
						{
							IFileSystem fileSystem = new FileResolver(wf);
							is_Renamed = (StreamWrapper) fileSystem.OpenStream(file, "r", false);
							
							// Content is copied in chunks of at most 10240 bytes, each converted
							// with ByteConverter.S before it is written. A 25000-byte file
							// therefore takes reads of 10240, 10240 and 4520 bytes.
							byte[] buf = new byte[10240];
							int n;
							while ((n = is_Renamed.ReadRange(buf, 0, 10240)) > 0)
							{
								output.Write(ByteConverter.S(buf, 0, n));
							}
						}
						finally
						{
							// Errors from Close are swallowed so that they cannot replace an
							// exception raised while copying.
							try
							{
								if (is_Renamed != null)
								{
									is_Renamed.Close();
								}
							}
							catch (Exception)
							{
							}
						}
					}
				}
				catch (Exception ex)
				{
					// Any failure inside the outer try, including resolving or opening the file,
					// becomes a ScriptException that names the resolved file and is tied to this
					// element.
					throw new ScriptException(includec_Renamed.GetName(), "Could not include file " + file + ". " + ExceptionFormatter.T(ex), includec_Renamed.element);
				}
			}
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
				this.CompileDefault((DefaultCodeBuilder) w);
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
			vst.Append("MIRORELIncludecKeyWord").Append(".Exec(");
			// The emitted statement has the form MIRORELIncludecKeyWord.Exec(invocation, context).
			// The invocation carries the tag name, the file attribute and a getWorkingDirectory()
			// expression.
			vst.AppendInvocation("MIRORELIncludecKeyWord", new object[]{this.GetName(), file, "getWorkingDirectory()"}).Append(", ");
			vst.AppendContext().Append(")").EndStatement();
		}
	}
}
