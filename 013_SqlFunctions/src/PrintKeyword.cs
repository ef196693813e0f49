/*
 * Runs the print keyword at run time and generates code for it. Execute2 wraps WriteOutput between
 * NotifyBegin and NotifyEnd. GetContent produces the text, which GetBytes encodes; the bytes go to
 * the context's source stream and, with printtofeed, also to rsc.a. The body starts as the node's
 * E text and grows through Append. Serialize emits a call that rebuilds the keyword from its name,
 * text and flags.
 */
namespace SqlFunctions {
	using System;

	/// <summary>
	/// Handler for the print keyword: writes its evaluated body, or the literal body when
	/// literal="true", to the current output and optionally to the feed.
	/// </summary>
	internal sealed class PrintKeyword : IDataBinding {
		
		private FormatTemplate strLiteral;
		private ScriptNode parent;
		private string strName = null;
		private TextBuilder literalcs = new TextBuilder();
		internal bool literal = false;
		internal bool printToFeed = false;
		
		public PrintKeyword(ScriptNode parentElement) {
			parent = parentElement;
			strName= Keyword.QualifiedName(parentElement);
			this.literalcs.uS(parent.E);
		
			// Only printtofeed and literal are accepted, each true only for a case-insensitive
			// "true", so literal="yes" leaves literal false. Any other attribute fails the parse.
			IObjectHolder ie = parent.bzh.CreateIterator();
			while( ie.IsDirty() ) {
				TagAttribute attrItem = (TagAttribute)ie.GetObject();
				string attrName = attrItem.J();
				string attrValue = attrItem.y();
				if (StringSlicer.t(attrName, "printtofeed")) {
					printToFeed = attrValue.ToLower().Equals("true");
					continue;
				}
				if (StringSlicer.t(attrName, "literal")) {
					literal = attrValue.ToLower().Equals("true");
					continue;
				}
				throw new ParseFailure(GetKeywordName(), "Unknown attribute \"" + attrName + "\".", parent);
			}
		}
		
		internal void Append(string strLitContent) {
			this.literalcs.uS(strLitContent);
		}
		
		public void Execute2(RequestContext rsc) {
			rsc.SetDepth(parent.I);
			rsc.NotifyBegin(this);
			
			try {
				WriteOutput(this, rsc);
			} catch(DetailedException rse) {
				rsc.ReportError(this, rse);
				throw;
			} finally {
				rsc.NotifyEnd((IDataBinding)this);
			}
		}

		public static void WriteOutput(PrintKeyword mirorelPrint, RequestContext rsc) {
			try {
				// EngineHost.strictMode selects Utf8Encoder.xM instead of xt; a null result means
				// there is nothing to write.
				byte[] data = GetBytes(mirorelPrint, rsc, EngineHost.strictMode);
				if (data == null) {
					return;
				}
				
				StreamWrapper sc = rsc.GetSource();
				if (sc != null) {
					sc.Write(data);
				}
				// rsc.a gets the bytes only with printtofeed, and the write is skipped when rsc.a
				// is null.
				if (mirorelPrint.printToFeed) {
					if (rsc.a != null) {
						rsc.a.Write(data);
					}
				}
			} catch(System.Exception ex) {
				throw new ParseFailure(mirorelPrint.GetKeywordName(), ExceptionFormatter.L(ex), mirorelPrint.parent);
			}
		}
		
		internal static byte[] GetBytes(PrintKeyword mirorelPrint, RequestContext rsc, bool isUTF8) {
			byte[] ret = null;
			string s = GetContent(mirorelPrint, rsc);
			if (s != null) {
				if (isUTF8)
					ret = Utf8Encoder.xM(s);
				else
					ret = Utf8Encoder.xt(s);
			}
			return ret;
		}
		
		/// <summary>
		/// When literal is true the stored text is returned unevaluated; when false it is parsed
		/// once into a cached FormatTemplate and evaluated on each run.
		/// </summary>
		internal static string GetContent(PrintKeyword mirorelPrint, RequestContext rsc) {
			string ret = "";
			if (mirorelPrint.literal == true) {
				ret = mirorelPrint.literalcs.ToString();
			} else {
				// Because the template is cached, text added by Append after the first run is not
				// seen by later evaluations.
				if (mirorelPrint.strLiteral == null)
					mirorelPrint.strLiteral = new FormatTemplate(mirorelPrint.literalcs.ToString(), mirorelPrint.parent, false);
				ret = mirorelPrint.strLiteral.Evaluate(rsc);
			}
			return ret;
		}
		
		public string GetKeywordName() {
			return strName;
		}
		
		public void Serialize(CodeBuilder src) {
			if (src is DefaultCodeBuilder) {
				_doMIRORELClassify((DefaultCodeBuilder)src);
			} else {
				src.Unsupported(GetKeywordName());
			}
		}
		
		private void _doMIRORELClassify(DefaultCodeBuilder src) {
			src.WriteComment(this.literalcs.ToString()).NewLine();
			TextBuilder literalValCache = this.literalcs;
			bool brt = this.literal;
			// A non-literal body with no formatted parts is evaluated once with a null context and
			// emitted as literal text with brt true, so the generated call does no evaluation.
			if (brt == false) {
				FormatTemplate mytmpliteralval = new FormatTemplate(literalValCache.ToString(), parent, false);
				if (!mytmpliteralval.IsFormatted()) {
					src.WriteComment("No Dynamic content, the compiled code is optimized.").NewLine();
					brt = true;
					literalValCache = new TextBuilder(mytmpliteralval.Evaluate(null));
				}
			}
			// Text with B() up to 32768 is passed inline. Longer text is built into a generated
			// buffer variable in 32768-wide slices; B() of 70000 gives the slices 0–32768,
			// 32768–65536 and 65536–70000, and the variable is passed instead.
			if (literalValCache.B() <= 32768 /* Maximum Length */) {
				src.Write("MIRORELPrintKeyWord.Exec(");
				src.WriteConstructorCall("MIRORELPrintKeyWord", new object[] { GetKeywordName(), literalValCache.ToString(), printToFeed, brt }).Write(", ");
				src.WriteContext().Write(")").EndStatement();
				return;
			}
			
			BufferVariable buff = new BufferVariable();
			buff.p = src.NextName("buffer");
			src.Write("String ").Write(buff.p).Write(" = \"\"").EndStatement();
			
			for (int i = 0; i < literalValCache.B(); i += 32768 /* Maximum Length */) {
				src.Write(buff.p).Write(" += ").WriteQuoted(StringSlicer.Q(literalValCache, i, Math.Min(literalValCache.B(), i + 32768))).EndStatement();
			}
			
			src.Write("MIRORELPrintKeyWord.Exec(");
			src.WriteConstructorCall("MIRORELPrintKeyWord", new object[] { GetKeywordName(), buff, printToFeed, brt }).Write(", ");
			src.WriteContext().Write(")").EndStatement();
		}
		
		/// <summary>
		/// Descriptor from which the constructor takes the qualified keyword name.
		/// </summary>
		internal static KeywordScope Keyword = new KeywordScope("print", "mirorel:print", "api:print", "arc:print", new string[0]);
	}
}
