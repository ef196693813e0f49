/*
 * Implements the print script keyword, which writes text to the request output. The constructor
 * collects the element text and its printtofeed and literal attributes, and rejects any other
 * attribute. Visit wraps Process with debugger bookkeeping. Process gets bytes through GetBytes
 * and GetText, writes them to context.h() and, when PrintToFeed is set, also to context.bwp.
 * Compile instead emits a call to MIRORELPrintKeyWord.Exec, turning text with no dynamic content
 * into a literal.
 */
using System;

namespace SqlFunctions
{
	/// <summary>
	/// This keyword displays the content of an item into the response.  
	/// It is usually used within the <code><mirorel:script></code> tag body.
	/// </summary>
	sealed class PrintKeyword : IDocumentVisitor
	{
		AttributeValue argument = null;
		ElementNode element;

		string name = null;
		/// <summary>
		/// Holds the element text plus anything passed to AppendContent. In the non-literal path it
		/// is parsed into argument only once, so text appended after the first GetText is not seen.
		/// </summary>
		readonly SqlTextBuilder content = new SqlTextBuilder();

		internal bool IsLiteral = false;
		internal bool PrintToFeed = false;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="node"> the XML node</param>
		public PrintKeyword(ElementNode node)
		{
			element = node;
			name = Info.ResolveName(node);

			content.Ym(element.g);

			//check attributes here
			IValueSource attributes = element.cgh.x();
			while (attributes.YO())
			{
				AttributeNode attribute = (AttributeNode)attributes.Yi();
				string attrName = attribute.J();
				string attrValue = attribute.q();

				// Values are lowercased before comparison, so "TRUE" and "True" both enable the
				// flag. Any other value disables it.
				if (StringUtil2.J(attrName, "printtofeed"))
					PrintToFeed = attrValue.ToLower().Equals("true");
				else if (StringUtil2.J(attrName, "literal"))
				{
					this.IsLiteral = attrValue.ToLower().Equals("true");
				}
				else
					throw new ScriptException(this.GetName(), "Unknown attribute \"" + attrName + "\".", element);
			}
		}

		internal void AppendContent(string text)
		{
			content.Ym(text);
		}
		
		/// <summary>
		/// context.o and context.G bracket the run, and G runs in finally even on failure. A
		/// LogException is first passed to context.F and then rethrown unchanged.
		/// </summary>
		public void Visit(RequestContext context)
		{
			// setting debugger script item
			context.eG(element.P);

			// setting debugger script item
			context.o(this);
			try
			{
				Process(this, context);
			}
			catch (LogException ex)
			{
				context.F((IDocumentVisitor)this, ex); //rethrow the MIRORELException
				throw;
			}
			finally
			{
				context.G(this);
			}
		}

		public static void Process(PrintKeyword keyword, RequestContext context)
		{
			try
			{
				// NullValues.D chooses between the two byte conversions in GetBytes.
				byte[] data = GetBytes(keyword, context, NullValues.D);
				// Null text gives null bytes, and then nothing is written to either stream.
				if (data == null)
					return;
				StreamWrapper output = context.h();
				if (output != null)
				{
					output.Write(data);
				}

				// The same bytes go to context.bwp as well, but only when printtofeed was true and
				// bwp exists.
				if (keyword.PrintToFeed)
				{
					if (context.bwp != null)
					{
						context.bwp.Write(data);
					}
				}
			}
			catch (System.Exception ex)
			{
				// Every failure, including one from evaluating the text, surfaces as a
				// ScriptException carrying the keyword name and the element.
				throw new ScriptException(keyword.GetName(), ExceptionFormatter.T(ex), keyword.element);
			}
		}

		internal static byte[] GetBytes(PrintKeyword keyword, RequestContext context, bool convert)
		{
			byte[] data = null;
 
			string text = GetText(keyword, context);

			byte[] result;

			// When convert is true the text goes through ByteConverter.d, otherwise through
			// ByteConverter.G. Null text yields null.
			if (text != null)
			{
				if (convert)
				{
					data = ByteConverter.d(text);
				}
				else
				{
					data = ByteConverter.G(text);
					result = data;
					return result;
				}
			}
			result = data;
			return result;
		}

		internal static string GetText(PrintKeyword keyword, RequestContext context)
		{
			// Literal mode returns the stored text as-is. Otherwise the text is treated as an
			// AttributeValue and evaluated against the context on each call.
			string text = "";
			if (keyword.IsLiteral)
			{
				text = keyword.content.ToString();
			}
			else
			{
				if (keyword.argument == null)
				{
					keyword.argument = new AttributeValue(keyword.content.ToString(), keyword.element, false);
				}
				text = keyword.argument.a(context);
			}
			return text;
		}

		public string GetName()
		{
			string result = name;
			return result;
		}

		public void Compile(CodeBuilder builder)
		{
			if (builder is DefaultCodeBuilder) {
				GenerateCode((DefaultCodeBuilder)builder);
			} else {
				builder.NotSupported(this.GetName());
			}
		}

		private void GenerateCode(DefaultCodeBuilder builder)
		{
			builder.LineComment(content.ToString()).NewLine();

			//in optimize mode
			SqlTextBuilder text = content; // the text need printing.
			bool literal = IsLiteral;
			if (!IsLiteral) {
				AttributeValue value = new AttributeValue(text.ToString(), element, false);
				// When value.T() is false, the text is evaluated once with a null context while
				// compiling and emitted as a literal.
				if (!value.T()) {
					builder.LineComment("No Dynamic content, the compiled code is optimized.").NewLine();
					literal = true;
					text = new SqlTextBuilder(value.a(null)); // change the text
				}
			}

			// generate script line to print the report item
			if (text.U() <= 32768) {
				// Text up to 32768 characters is passed directly. Longer text is split into
				// 32768-character pieces joined into a generated String variable. For example,
				// 70000 characters gives three appends covering 0–32768, 32768–65536 and
				// 65536–70000.
				builder.Append("MIRORELPrintKeyWord.Exec(");
				builder.AppendInvocation("MIRORELPrintKeyWord", GetName(), text.ToString(), PrintToFeed, literal).Append(", ");
				builder.AppendContext().Append(")").EndStatement();
			} else {
				CodeVariable buffer = new CodeVariable();
				buffer.E = builder.DeclareName("buffer");
				builder.Append("String ").Append(buffer.E).Append(" = \"\"").EndStatement();
				for (int offset = 0; offset < text.U(); offset += 32768) {
					builder.Append(buffer.E).Append(" += ").AppendQuoted(StringUtil2.r(text, offset, System.Math.Min(text.U(), offset + 32768))).EndStatement();
				}
				builder.Append("MIRORELPrintKeyWord.Exec(");
				builder.AppendInvocation("MIRORELPrintKeyWord", GetName(), buffer, PrintToFeed, literal).Append(", ");
				builder.AppendContext().Append(")").EndStatement();
			}
		}

		/// <summary>
		/// These are the names under which this keyword is recognised.
		/// </summary>
		internal static KeywordDefinition Info = new KeywordDefinition("print"
			, "mirorel:print"
			, "api:print"
			, "arc:print"
			); // Constants used by current KW class
	}
}
