/*
 * Parses a template string at construction with a character state machine. The result is a list of
 * literal strings and FormatterCall objects, which Evaluate concatenates with each call's rendered
 * result. A "[...]" section starts a call: an optional item name before a dot, an attribute or
 * function name, then "|"-separated formatters. Each formatter may take parenthesised, optionally
 * quoted parameters that are parsed as templates themselves. Text with no brackets is kept as
 * plain text and can be evaluated without a context.
 */
using System;

namespace SqlFunctions
{
	// mirorel.format
	internal sealed class FormatTemplate
	{
		/// <summary>
		/// Set by the first unescaped "[" in literal text. It decides whether Evaluate needs a
		/// context.
		/// </summary>
		private bool             hasFormatters;

		/// <summary>
		/// Literal strings and FormatterCall objects, in source order.
		/// </summary>
		private ObjectList       parts;

		private ScriptNode       node;

		public FormatTemplate(String text, ScriptNode owner)
            : this(text, owner, false)
        {
        }

        private String           source = "";

		private FormatterCall    call = null;

		private String           formatterName = "";

		private ObjectList       parameters = new ObjectList();

		private String           plainText = "";

		/// <summary>
		/// Counts nested "[" inside a name, so that an inner "]" is kept as text instead of closing
		/// the call.
		/// </summary>
		private int              bracketDepth = 0;

		/// <summary>
		/// The state to return to after a backslash escape ends.
		/// </summary>
		private int              savedState = 1;

		private int              state = 1;

		private TextBuilder      buffer = null;

		/// <summary>
		/// Counts nested "(" inside parameters, so that inner commas and ")" stay in the parameter
		/// text.
		/// </summary>
		private int              parenDepth = 0;

		public FormatTemplate(String text, ScriptNode owner, bool deferFinish)
		{
			parts = new ObjectList();
			hasFormatters = false;
			node = owner;
			plainText = "";
			// Collects the current token. Finish sets it to null, after which the template can no
			// longer be parsed.
			buffer = new TextBuilder(text.Length + 32);
			Parse(text);
			if (!deferFinish)
			{
				Finish();
			}
		}

		public void Parse(String text)
		{
			// source keeps all text fed in, and it is used in error messages. Parsing continues
			// from the current state, so text may arrive in pieces.
			source += text;
			if (text.Length == 0)
			{
				return;
			}
			for (int i = 0; i < text.Length; i++)
			{
				char ch = text[i];
				switch(ch)
				{
					// In literal text a backslash begins an escape (state 2). Inside quotes
					// (states 6 and 9) it moves to state 10. A second backslash in state 2 emits
					// one backslash.
					case '\\':
						switch(state)
						{
							case 1:
								savedState = state;
								state = 2;
								continue;
						    case 6:
						    case 9:
                                savedState = state;
                                state = 10;
                                continue;
						    case 2:
								state = savedState;
								buffer.uS('\\');
								continue;
						}
						break;
					case '[':
						switch (state)
						{
							// Starts a call. Pending literal text is flushed as its own part first
							// so that the order is kept.
							case 1:
								hasFormatters = true;
								if (buffer.B() > 0)
								{
									parts.AddItem(buffer.ToString());
								}
								call = new FormatterCall();
								buffer.U(0);
								state = 8;
								continue;
							case 2:
								if (savedState == 1)
								{
									buffer.uS('[');
									state = savedState;
									continue;
								}
								break;
						    case 3:
						    case 8:
						        buffer.uS('[');
						        bracketDepth++;
						        continue;
						    case 7:
						        throw new ParseFailure("mirorel:format", "Malformed formatter, formatter name must be specified. Evaluating " + source, node);
						}
						break;
					case ']':
						switch (state)
						{
						    // "]" after a formatter name finishes that formatter (if the name is
						    // non-empty) and the call, then returns to literal text.
						    case 7:
						        String name = buffer.ToString().Trim();
						        if (name.Length > 0)
						        {
						            call.Parameters.AddItem(new Formatter(name, parameters, text, node));
						        }
						        parts.AddItem(call);
						        call = new FormatterCall();
						        parameters = new ObjectList();
						        buffer.U(0);
						        state = 1;
						        continue;
						    case 3:
						    case 8:
						        // Closes a call that has no "|" chain. Example: "[price]" becomes
						        // a call with FormatterName "price" and one default Formatter.
						        if (bracketDepth == 0)
						        {
						            if (buffer.B() == 0)
						            {
						                throw new ParseFailure("mirorel:format", "Invalid formatter, attribute name must be specified.", node);
						            }
						            call.FormatterName = new FormatTemplate(buffer.ToString().Trim(), node, false);
						            call.Parameters.AddItem(new Formatter(node, text));
						            parts.AddItem(call);
						            call = new FormatterCall();
						            buffer.U(0);
						            state = 1;
						        }
						        else
						        {
						            bracketDepth--;
						            buffer.uS(']');
						        }
						        continue;
						    case 2:
						        if (savedState == 1)
						        {
						            buffer.uS(']');
						            state = savedState;
						            continue;
						        }
						        break;
						}
						break;
					case '|':
						switch (state)
						{
						    case 3:
						    case 8:
						        if (bracketDepth == 0)
						        {
						            if (buffer.B() == 0)
						            {
						                throw new ParseFailure("mirorel:format", "Invalid formatter, attribute name must be specified.", node);
						            }
						            call.FormatterName = new FormatTemplate(buffer.ToString().Trim(), node, false);
						            buffer.U(0);
						            state = 7;
						            continue;
						        }
						        break;
						    // A formatter name followed by "|" gets an empty parameter list.
						    case 7:
						        String name = buffer.ToString().Trim();
						        if (name.Length > 0)
						        {
						            call.Parameters.AddItem(new Formatter(name, parameters, text, node));
						        }
						        parameters = new ObjectList();
						        buffer.U(0);
						        state = 7;
						        continue;
						}
						break;
					case '(':
						if (state == 7)
						{
							formatterName = buffer.ToString().Trim();
							buffer.U(0);
							state = 5;
							continue;
						}
						// A "(" directly after the name makes a static call (Kind 1) under the
						// formatter name "FUNC". Example: "[util.join(a,b)]" gives ItemName
						// "util", FormatterName "join" and parameters a and b.
						if (state == 3 || state == 8)
						{
							if (bracketDepth != 0)
							{
								break;
							}
							if (buffer.B() == 0)
							{
								throw new ParseFailure("mirorel:format", "Invalid formatter, class and function name must be specified.", node);
							}
							String name = buffer.ToString().Trim();
							call.Kind = 1;
							call.FormatterName = new FormatTemplate(name, node, false);
							buffer.U(0);
							formatterName = "FUNC";
							state = 5;
							continue;
						}
						if (state == 5)
						{
							buffer.uS('(');
							parenDepth++;
							continue;
						}
						break;
					case 'n':
						if (state == 2)
						{
							buffer.uS('\n');
							state = savedState;
							continue;
						}
						break;
					case 'r':
						if (state == 2)
						{
							buffer.uS('\r');
							state = savedState;
							continue;
						}
						break;
					case 't':
						if (state != 2)
						{
							break;
						}
						buffer.uS('\t');
						state = savedState;
						continue;
					case ',':
						// Unquoted parameters are trimmed. An empty one between two commas is
						// still added.
						if (state == 5)
						{
							if (parenDepth == 0)
							{
								parameters.AddItem(new FormatTemplate(buffer.ToString().Trim(), node, false));
								buffer.U(0);
								state = 5;
							}
							else
							{
								buffer.uS(',');
							}
							continue;
						}
						// After a closing quote, only whitespace may come before the next "," or
						// ")".
						if (state == 4)
						{
							String rest = buffer.ToString().Trim();
							if (rest.Length > 0)
							{
								throw new ParseFailure("mirorel:format", "Parameter to an evaluator if quoted, should not have any other characters following it. Evaluating " + source, node);
							}
							buffer.U(0);
							state = 5;
							continue;
						}
						break;
					case ')':
						if (state == 5)
						{
							// A trailing empty parameter is dropped, so "f()" has no parameters.
							// Either way the formatter is added and the state returns to the
							// formatter chain.
							if (parenDepth == 0)
							{
								String value = buffer.ToString().Trim();
								if (value.Trim().Length > 0)
								{
									parameters.AddItem(new FormatTemplate(value, node, false));
								}
								call.Parameters.AddItem(new Formatter(formatterName, parameters, text, node));
								formatterName = "";
								parameters = new ObjectList();
								buffer.U(0);
								state = 7;
							}
							else
							{
								parenDepth--;
								buffer.uS(')');
							}
							continue;
						}
						if (state == 4)
						{
							call.Parameters.AddItem(new Formatter(formatterName, parameters, text, node));
							formatterName = "";
							parameters = new ObjectList();
							String rest = buffer.ToString().Trim();
							if (rest.Length > 0)
							{
								throw new ParseFailure("mirorel:format", "Parameter to an evaluator if quoted, should not have any other characters following it. Evaluating " + source, node);
							}
							buffer.U(0);
							state = 7;
							continue;
						}
						break;
					case '.':
						// The first "." at the top level of a call ends the item name. Later dots
						// in the attribute name are kept as text, because the state has moved to
						// 3.
						if (state == 8 && bracketDepth == 0)
						{
							if (buffer.B() == 0)
							{
								throw new ParseFailure("mirorel:format", "Invalid formatter, the item name is empty.", node);
							}
							if (call.ItemName != null)
							{
								throw new ParseFailure("mirorel:format", "Invalid formatter", node);
							}
							call.ItemName = new FormatTemplate(buffer.ToString().Trim(), node, false);
							buffer.U(0);
							state = 3;
							continue;
						}
						break;
					case '"':
						if (state == 5)
						{
							// An opening quote discards any unquoted text before it. The quoted
							// text is kept untrimmed and may contain the other kind of quote.
							if (parenDepth == 0)
							{
								buffer.U(0);
								state = 9;
							}
							else
							{
								buffer.uS('"');
							}
							continue;
						}
						if (state == 10)
						{
							buffer.uS('"');
							state = savedState;
							continue;
						}
						if (state == 9)
						{
							parameters.AddItem(new FormatTemplate(buffer.ToString(), node, false));
							buffer.U(0);
							state = 4;
							continue;
						}
						break;
					case '\'':
						if (state == 5)
						{
							if (parenDepth == 0)
							{
								buffer.U(0);
								state = 6;
							}
							else
							{
								buffer.uS('\'');
							}
							continue;
						}
						if (state == 10)
						{
							buffer.uS('\'');
							state = savedState;
							continue;
						}
						if (state == 6)
						{
							parameters.AddItem(new FormatTemplate(buffer.ToString(), node, false));
							buffer.U(0);
							state = 4;
							continue;
						}
						break;
				}
				// An escape that is not recognised keeps its backslash. Example: "\q" stays "\q",
				// and inside quotes "\n" stays two characters.
				if (state == 2 || state == 10)
				{
					buffer.uS("\\" + ch);
					state = savedState;
				}
				else
				{
					buffer.uS(ch);
				}
			}
		}

		public String Evaluate(RequestContext context)
		{
            String result;
		    String text = "";
			// Plain text can be evaluated with a null context. A template that contains formatters
			// throws.
			if (context == null && hasFormatters)
			{
				throw new ParseFailure("mirorel:format", "Strings with formatters can only be evaluated at runtime.", node);
			}
			if (!hasFormatters)
			{
			    result = plainText;
			}
			else
			{
			    for (int i = 0; i < parts.GetCount(); i++)
			    {
			        Object part = parts.GetAt(i);
			        if (part is String)
			        {
			            text = text + (string) part;
			        }
			        else
			        {
			            String rendered = ((FormatterCall)part).Render(context, node);
			            // A template made of a single call returns that call's result unchanged,
			            // even when it is null. With several parts, null results are skipped.
			            if (parts.GetCount() == 1)
			            {
			                text = rendered;
			            }
			            else if (rendered != null)
			            {
			                text += rendered;
			            }
			        }
			    }
			    result = text;
			}
		    return result;
		}

		private void Finish()
		{
			// Any unfinished construct fails here. Example: the unclosed "[price" ends outside
			// state 1 and throws.
			if (state != 1)
			{
				throw new ParseFailure("mirorel:format", "Malformed formatter. Evaluating " + source, node);
			}
			if (!hasFormatters)
			{
				plainText = buffer.ToString();
			}
			if (buffer.B() > 0)
			{
				parts.AddItem(buffer.ToString());
			}
			buffer = null;
		}

		public bool IsFormatted()
		{
		    bool result = hasFormatters;
		    return result;
		}

		public override String ToString()
		{
		    string result = source;
			return result;
		}
	}
}
