/*
 * Implements one case branch: it tests a candidate string against a value template, and it runs
 * its child bindings when asked to. The constructor checks where the node is placed, reads the
 * value and match attributes, and compiles a regex up front when the match mode is regex and the
 * value is not formatted. Matches chooses exact equality, wildcard matching or regex matching from
 * matchMode. Execute2 runs the children between NotifyBegin and NotifyEnd. Code generation works
 * only through WriteWithResult, because Serialize refuses to compile a case on its own.
 */
using System;
using System.Text.RegularExpressions;

namespace SqlFunctions
{
	internal sealed class CaseKeyword : IDataBinding
	{
		/// <summary>
		/// Cached compiled regex. CompileRegex sets it when the value is constant; otherwise
		/// Matches builds it, and rebuilds it on every call while the value is formatted.
		/// </summary>
		private Regex pattern;

		/// <summary>
		/// Required template. The constructor throws if no value attribute supplies it.
		/// </summary>
		private FormatTemplate caseValue;

		/// <summary>
		/// 0 means exact, 1 means glob and 2 means regex. A node with no match attribute stays
		/// exact.
		/// </summary>
		private int matchMode = 0;

		private ScriptNode node;

		private string caption = null;

		internal static KeywordScope CaseDescriptor = new KeywordScope("case", "mirorel:case", "api:case", "arc:case", new string[0]);

		/// <summary>Constructor.</summary>
		/// <param name="element">the element.</param>
		/// <exception cref="DetailedException">if an error occurs.</exception>
		public CaseKeyword(ScriptNode element)
		{
			this.node = element;
			// The caption is set before any validation, so the ParseFailure messages below can use
			// GetKeywordName.
			this.caption = CaseKeyword.CaseDescriptor.QualifiedName(element);
			this.matchMode = 0;
			OperationFactory.Create(this.node.f());
			// This is a placement check: construction fails unless SelectElement.Keywords matches
			// the result of node.f().x().
			bool allowed = SelectElement.Keywords.Matches(this.node.f().x());
			if (!allowed)
			{
				throw new ParseFailure(this.GetKeywordName(), this.GetKeywordName() + " cannot be within " + this.node.f().g() + ".", this.node);
			}
			// Any attribute other than value or match is rejected. A repeated value attribute
			// overwrites the earlier one, so the last one wins.
			IObjectHolder attributes = this.node.bzh.CreateIterator();
			while (attributes.IsDirty())
			{
				TagAttribute attribute = (TagAttribute) attributes.GetObject();
				string name = attribute.J();
				string text = attribute.y();
				if (name.Equals("value"))
				{
					this.caseValue = new FormatTemplate(text, this.node);
				}
				else if (name.Equals("match"))
				{
					// The comparison uses case-sensitive Equals, so a value such as "Regex" is
					// rejected with the error below.
					if (text.Equals("exact"))
					{
						this.matchMode = 0;
					}
					else if (text.Equals("glob"))
					{
						this.matchMode = 1;
					}
					else if (text.Equals("regex"))
					{
						this.matchMode = 2;
					}
					else
					{
						throw new ParseFailure(this.GetKeywordName(), "The attribute match can only take the values exact, glob and regex.", this.node);
					}
				}
				else
				{
					throw new ParseFailure(this.GetKeywordName(), "Unknown attribute " + name + ".", this.node);
				}
			}
			// This check runs after the loop, so it holds no matter in which order the attributes
			// appear.
			if (this.caseValue == null)
			{
				throw new ParseFailure(this.GetKeywordName(), "Attribute value must be specified.", this.node);
			}
			// The regex is compiled only after every attribute has been read, so that matchMode is
			// final.
			this.CompileRegex();
		}

		private void CompileRegex()
		{
			// Compilation is skipped for non-regex modes and for formatted values; Matches handles
			// those values per call with the context.
			bool skip = this.matchMode != 2 || this.caseValue.IsFormatted();
			if (!skip)
			{
				try
				{
					// The value is evaluated with a null context. An invalid pattern raises
					// ArgumentException, which becomes a ParseFailure, so a bad constant pattern
					// fails when the case is built rather than at its first match.
					this.pattern = new Regex(this.caseValue.Evaluate(null));
				}
				catch (DetailedException ex)
				{
					throw new ParseFailure(this.GetKeywordName(), ex.GetMessage(), this.node);
				}
				catch (ArgumentException ex)
				{
					throw new ParseFailure(this.GetKeywordName(), ex.Message, this.node);
				}
			}
		}

		/// <summary>Runs the child keywords of the case.</summary>
		/// <param name="context">the current program execution environment.</param>
		/// <exception cref="DetailedException">if an error occurs.</exception>
		public void Execute2(RequestContext context)
		{
			// NotifyEnd sits in the finally block, so it pairs with NotifyBegin even when a child
			// throws. Errors are reported to the context and then rethrown unchanged.
			context.SetDepth(this.node.I);
			context.NotifyBegin(this);
			try
			{
				try
				{
					ObjectList children = this.node.L();
					IObjectHolder iterator = children.CreateIterator();
					while (iterator.IsDirty())
					{
						ScriptNode child = (ScriptNode) iterator.GetObject();
						// Children whose bzn is null are skipped, not treated as errors.
						IDataBinding binding = (IDataBinding) child.bzn;
						if (binding != null)
						{
							binding.Execute2(context);
						}
					}
				}
				catch (DetailedException ex)
				{
					context.ReportError(this, ex);
					throw;
				}
			}
			finally
			{
				context.NotifyEnd(this);
			}
		}

		/// <summary>Checks whether a value matches the case value.</summary>
		/// <param name="text">the value to match.</param>
		/// <param name="context">the current program execution environment.</param>
		/// <returns>true if the value matches.</returns>
		/// <exception cref="DetailedException">if an error occurs.</exception>
		public bool Matches(string text, RequestContext context)
		{
			bool matched;
			switch (this.matchMode)
			{
				case 0:
					// This is ordinal string equality; text must be non-null here or Equals
					// throws.
					matched = text.Equals(this.caseValue.Evaluate(context));
					break;
				case 1:
					matched = WildcardMatcher.IsMatch(text, this.caseValue.Evaluate(context));
					break;
				case 2:
					// The regex is rebuilt when the value is formatted, because its text can
					// change per context. It is also built when no constant pattern was compiled.
					if (this.caseValue.IsFormatted() || this.pattern == null)
					{
						this.pattern = new Regex(this.caseValue.Evaluate(context));
					}
					// Match succeeds on any substring unless the pattern is anchored. For example,
					// the pattern "ab" matches the text "xaby".
					Match match = this.pattern.Match(text);
					matched = match.Success;
					break;
				default:
					// The constructor only ever assigns 0, 1 or 2, so this fallback reports no
					// match.
					matched = false;
					break;
			}
			return matched;
		}

		/// <summary>Gets the unique MIRORELCaseKeyWord output caption.</summary>
		/// <returns>the output caption .</returns>
		public string GetKeywordName()
		{
			string result = this.caption;
			return result;
		}

		/// <summary>Generates the compiled code for the case statement.</summary>
		/// <param name="builder">the program compiler.</param>
		/// <exception cref="DetailedException"/>
		public void Serialize(CodeBuilder builder)
		{
			// With a DefaultCodeBuilder this always throws. Any other builder gets Unsupported.
			if (builder is DefaultCodeBuilder)
			{
				this.RejectDirectCompile((DefaultCodeBuilder) builder);
			}
			else
			{
				builder.Unsupported(this.GetKeywordName());
			}
		}

		private void RejectDirectCompile(DefaultCodeBuilder builder)
		{
			throw new DetailedException(KeywordScope.Qualify(this.GetKeywordName(), "compile"), "MIRORELCaseKeyWord only should be compiled via MIRORELSelectKeyWord.");
		}

		/// <summary>Generates the compiled case statement.</summary>
		/// <param name="builder">the program compiler.</param>
		/// <param name="valueExpression">the expression holding the value to match.</param>
		/// <param name="matchedVariable">the variable name that determines if any case
		/// statement was evaluated to true</param>
		/// <exception cref="DetailedException"/>
		public void WriteWithResult(CodeBuilder builder, string valueExpression, string matchedVariable)
		{
			if (builder is DefaultCodeBuilder)
			{
				this.WriteCase((DefaultCodeBuilder) builder, valueExpression, matchedVariable);
			}
			else
			{
				builder.Unsupported(this.GetKeywordName());
			}
		}

		/// <summary>
		/// Writes an if statement whose condition constructs a case object from the caption,
		/// matchMode and caseValue, then calls matches with valueExpression and the builder's
		/// current context name. The body holds the serialized children. When matchedVariable is
		/// given, for example "found", the body ends with "found = true".
		/// </summary>
		private void WriteCase(DefaultCodeBuilder builder, string valueExpression, string matchedVariable)
		{
			builder.WriteComment(this.GetKeywordName()).NewLine();
			builder.Write("if (");
			object[] arguments = new object[] { this.GetKeywordName(), this.matchMode, this.caseValue };
			CodeBuilder call = builder.WriteConstructorCall("MIRORELCaseKeyWord", arguments);
			string[] formatArguments = new string[] { valueExpression, builder.CurrentContextName() };
			call.WriteFormat(".matches({0}, {1})) ", formatArguments).Write("{").NewLine().Indent();
			ObjectList children = this.node.L();
			IObjectHolder iterator = children.CreateIterator();
			while (iterator.IsDirty())
			{
				ScriptNode child = (ScriptNode) iterator.GetObject();
				IDataBinding binding = (IDataBinding) child.bzn;
				if (binding != null)
				{
					binding.Serialize(builder);
				}
			}
			if (matchedVariable != null)
			{
				string[] variableArguments = new string[] { matchedVariable };
				builder.WriteFormat("{0} = true", variableArguments).EndStatement();
			}
			builder.Outdent().Write("}").NewLine();
		}

	}
}
