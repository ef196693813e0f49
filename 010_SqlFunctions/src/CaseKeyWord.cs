namespace SqlFunctions
{

using System;
using System.Text.RegularExpressions;

/// <summary>
/// The compiled version of a CaseKeyWord.
/// </summary>
internal sealed class CaseKeyWord : IDocumentVisitor
{
			/// <summary>
			/// The quick proc info for the CaseKeyWord.
			/// </summary>
			internal static KeywordDefinition Definition = new KeywordDefinition("case", "mirorel:case", "api:case", "arc:case" );

			/// <summary>
			/// The VALUE attribute of the Case.
			/// </summary>
			private AttributeValue valueAttr;

			/// <summary>
			/// The match attribute of the Case.
			/// </summary>
			private int matchType;

			/// <summary>
			/// A compiled RegEx pattern in cases where the match="regex" attribute is used.
			/// </summary>
			private Regex regex;

			/// <summary>
			/// The source element of the Case.
			/// </summary>
			private ElementNode element;

			/// <summary>
			/// The file, line ,column and scripting language are appended to exceptions thrown while executing the script.
			/// This is useful for error diagnostics when deploying scripts to production.
			/// </summary>
			private String displayName = null;

			/// <summary>
			/// Construct a Compiled CaseKeyWord from the Source CaseKeyWord.
			/// </summary>
			/// <param name="srcCaseKeyWord">Source CaseKeyWord.</param>
			public CaseKeyWord( ElementNode srcCaseKeyWord)
			{
				// The element is kept because Visit and EmitCase enumerate its children later.
				element = srcCaseKeyWord;

				displayName = Definition.ResolveName( srcCaseKeyWord);

				// Defaults to exact matching when no match attribute is given, since MatchExact is
				// 0.
				matchType = 0;
				StatementFactory.Create( element.GetParent());

				// A case is only accepted directly under an element whose local name the
				// RuleValidator definition matches; anything else fails at compile time.
				bool allowedChild = RuleValidator.Definition.Matches( element.GetParent().GetLocalName());
				if (!allowedChild)
				{
					throw new ScriptException( this.GetName(), this.GetName() + " cannot be within " + element.GetParent().GetQualifiedName() + ".", element);
				}

				// Parse the attributes
				int attrCount = 0;

				IValueSource attrNames = element.Attributes.Enumerate();
				while (attrNames.MoveNext())
				{
					AttributeNode attr = (AttributeNode)attrNames.GetCurrent();

						String name = attr.GetName();

						String value = attr.GetValue();

						// Attribute names are compared case-sensitively here, so "Value" or
						// "MATCH" is rejected as unknown.
						if (name.Equals( "value"))
						{
								valueAttr = new AttributeValue(value, element);
						}
						else if (name.Equals( "match"))
						{
								if (value.Equals( "exact"))
								{
									matchType = CaseKeyWord.MatchExact;
								}
								else if (value.Equals( "glob"))
								{
									matchType = CaseKeyWord.MatchGlob;
								}
								else if (value.Equals( "regex"))
								{
									matchType = CaseKeyWord.MatchRegex;
								}
								else
								{
									// Any match value other than the three exact lowercase words
									// fails compilation rather than falling back to exact.
									throw new ScriptException(this.GetName(), "The attribute match can only take the values exact, glob and regex.", element);
								}
						}
						else
						{
							throw new ScriptException( this.GetName(), "Unknown attribute " + name + ".", element);
						}

					attrCount++;
				}

				// A missing value attribute is rejected because every match type compares against
				// it.
				if (valueAttr == null)
				{
					throw new ScriptException(this.GetName(), "Attribute value must be specified.", element);
				}

				// Compile the Regex pattern if any.
				if (matchType == CaseKeyWord.MatchRegex && !valueAttr.IsDynamic())
				{
					try
					{
						// A static pattern is compiled once here with a null context, so a bad
						// pattern surfaces when the script is compiled rather than on each match.
						regex = new Regex( valueAttr.Evaluate( null));
					}
					catch (LogException e)
					{
						throw new ScriptException(this.GetName(), e.GetBaseMessage(), element);
					}
					catch (ArgumentException e)
					{
						throw new ScriptException(this.GetName(), e.Message, element);
					}
				}
			}

			/// <summary>
			/// Executes the KeyWords that appear within the CaseKeyWord.
			/// </summary>
			public void Visit(RequestContext c)
			{
        c.SetLocation(element.Location);
        c.Enter(this);
        try
        {
          ValueList commands = element.GetChildren();
          IValueSource enumX = commands.Enumerate();
          while (enumX.MoveNext())
          {
            ElementNode child = (ElementNode) enumX.GetCurrent();
            IDocumentVisitor visitor = (IDocumentVisitor) child.Compiled;
            if (visitor != null)
              visitor.Visit(c);
          }
        }
        catch (LogException e)
        {
          // The error is reported to the context and then rethrown unchanged, so an enclosing
          // handler still sees it.
          c.OnError((IDocumentVisitor) this, e);
          throw;
        }
        finally
        {
          // Exit runs even on failure so the context's Enter/Exit pairing stays balanced.
          c.Exit(this);
        }
			}

			/// <summary>
			/// Returns a boolean flag indicating whether the current CaseKeyWord matches the
			/// the passed in string value.
			/// </summary>
			/// <param name="value">value of the attribute value passed to the SwitchKeyWord.</param>
			/// <param name="rctx">A IRuntimeContext instance.</param>
			/// <returns>Returns true if the match is a success or else false.</returns>
			public bool Matches( String value, RequestContext rctx)
			{
				if (matchType == CaseKeyWord.MatchExact)
				{
					// Exact matching is ordinal and case-sensitive; a null value throws here, as
					// the call is made on value.
					if (value.Equals(valueAttr.Evaluate(rctx)))
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				else if (matchType == CaseKeyWord.MatchGlob)
				{
					return WildcardMatcher.MatchPattern(value, valueAttr.Evaluate(rctx));
				}
				else if (matchType == CaseKeyWord.MatchRegex)
				{
					// A dynamic pattern is rebuilt on every call because its text can change per
					// request; the cached regex is reused only for a static pattern.
					if (valueAttr.IsDynamic() || regex == null)
					{
						regex = new Regex(valueAttr.Evaluate( rctx));
					}
					// Match succeeds on any substring hit, so pattern "ab" matches "xaby" unless
					// the pattern is anchored.
					Match match = regex.Match(value);
					return match.Success;
				}
				else
				{
					// Unreachable with the constructor's parsing, which only ever sets 0, 1 or 2.
					return false;
				}
			}

			/// <summary>
			/// Returns the file, line and scripting language append to exceptions thrown during
			/// execution to aid in debugging of scripts when deploying them to production.
			/// </summary>
			/// <returns>A string value indicating the file, line and scripting language.</returns>
			public String GetName ()
			{
				return displayName;
			}

			/// <summary>
			/// Appends the C# code to invoke this KeyWord by the csharp call stack.
			/// </summary>
			/// <param name="b">The language write to which the source code call to this KeyWord is to be appended.</param>
			public void Compile ( CodeBuilder b)
			{
				if (b is DefaultCodeBuilder)
				{
					EmitDirect((DefaultCodeBuilder) b);
				}
				else
				{
					b.NotSupported(this.GetName());
				}
			}

			/// <summary>
			/// Fails, as a CaseKeyWord is only compiled through its SelectKeyWord.
			/// </summary>
			private void EmitDirect ( DefaultCodeBuilder b)
			{
				// A case produces code only through its select owner, which calls CompileWithFlag
				// with the switch value and flag.
				throw new LogException(KeywordDefinition.Qualify(this.GetName(), "compile"), "MIRORELCaseKeyWord only should be compiled via MIRORELSelectKeyWord.");
			}

			/// <summary>
			/// Appends the C# code to invoke this KeyWord by the csharp call stack.
			/// </summary>
			/// <param name="b">The language write to which the source code call to this KeyWord is to be appended.</param>
			/// <param name="valueExpr">The expression of the value to be matched.</param>
			/// <param name="matchedVar">The variable set to true when the case matches, or null.</param>
			public void CompileWithFlag (CodeBuilder b, String valueExpr, String matchedVar)
			{
				if (b is DefaultCodeBuilder)
				{
					EmitCase((DefaultCodeBuilder) b, valueExpr, matchedVar);
				}
				else
				{
					b.NotSupported(this.GetName());
				}
			}


			/// <summary>
			/// Appends C# code to invoke this KeyWord on thru the call stack.
			/// </summary>
			private void EmitCase ( DefaultCodeBuilder b, String valueExpr, String matchedVar)
			{
        b.LineComment(this.GetName()).NewLine();
				b.Append("if (");
				// The emitted test invokes the runtime case with the same match type and value
				// attribute, so generated and interpreted matching agree.
				b.AppendInvocation("MIRORELCaseKeyWord", this.GetName(), matchType, valueAttr).AppendFormat(".matches({0}, {1})) ", valueExpr, b.ResolveContext()).Append("{").NewLine().Indent();

				ValueList commands = element.GetChildren();
				IValueSource enumX = commands.Enumerate();
				while (enumX.MoveNext())
				{
					ElementNode child = (ElementNode) enumX.GetCurrent();
					IDocumentVisitor visitor = (IDocumentVisitor) child.Compiled;
					if (visitor != null)
						visitor.Compile(b);
				}

				// The flag is set after the body, so the owner can tell whether any case ran, for
				// example to skip a default branch.
				if (matchedVar != null)
				  b.AppendFormat("{0} = true", matchedVar).EndStatement();

				b.Outdent().Append("}").NewLine();
			}

			/// <summary>
			/// The match="exact" type.
			/// </summary>
			internal const int MatchExact = 0;

			/// <summary>
			/// The match="glob" type.
			/// </summary>
			internal const int MatchGlob = 1;

			/// <summary>
			/// The match="regex" type.
			/// </summary>
			internal const int MatchRegex = 2;
}
}
