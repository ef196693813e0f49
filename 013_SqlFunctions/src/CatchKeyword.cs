/*
 * Implements a catch clause. The constructor checks placement and reads an optional code template,
 * which defaults to "*". SetError stores the error to test. Execute2 passes it to TryCatchError,
 * which compares the error's GetContext with the evaluated code. On a match it fills a reusable
 * error item with the message, code, details, chained stack traces and the current request item,
 * and installs that item through SetInput. The children then run, and Cleanup follows in a finally
 * block. Serialize writes generated code that guards with a caughtEx flag and calls Exec and
 * Cleanup.
 */
using System;

namespace SqlFunctions
{
	internal sealed class CatchKeyword : IDataBinding
	{
		internal static KeywordScope CatchDescriptor = new KeywordScope("catch", "mirorel:catch", "api:catch", "arc:catch", new string[0]);

		/// <summary>
		/// Holds "*" unless a code attribute replaces it. TryCatchError compares its evaluated text
		/// with the error's GetContext through StringsEqualIgnoreCase.
		/// </summary>
		private FormatTemplate codeTemplate;

		/// <summary>
		/// Cached evaluation of codeTemplate. It is reused only while the template is not
		/// formatted.
		/// </summary>
		private string code;

		/// <summary>
		/// Created on the first successful catch and reused afterwards. Cleanup empties it, but it
		/// is not discarded.
		/// </summary>
		private MirorelItem errorItem;

		/// <summary>
		/// Set by SetError. While it is null, Execute2 does nothing beyond the begin and end
		/// notifications.
		/// </summary>
		private DetailedException pendingError;

		private ScriptNode node;

		private string caption = null;

		/// <summary>
		/// Reset to false by the constructor and by SetError, and set from the result of
		/// TryCatchError.
		/// </summary>
		private bool caught = false;

		private string errorItemName = null;

		/// <summary>Constructor.</summary>
		/// <param name="element">the XML element.</param>
		/// <exception cref="DetailedException">if an error occurs.</exception>
		public CatchKeyword(ScriptNode element)
		{
			this.node = element;
			this.caption = CatchKeyword.CatchDescriptor.QualifiedName(element);
			this.caught = false;
			OperationFactory.Create(this.node.f());
			// The node is accepted if any one of the four keyword sets matches node.f().x().
			bool allowed = FeedCall.CallKeywords.Matches(this.node.f().x())
				|| TryElement.Keywords.Matches(this.node.f().x())
				|| RenderKeyword.Keyword.Matches(this.node.f().x())
				|| ScriptNode2.ScriptStrings.Matches(this.node.f().x());
			if (!allowed)
			{
				throw new ParseFailure(this.GetKeywordName(), this.GetKeywordName() + " is not allowed as a child of " + this.node.f().g() + ".", this.node);
			}
			// The default is assigned before the attribute loop, so a node without a code
			// attribute keeps "*".
			this.codeTemplate = new FormatTemplate("*", this.node);
			IObjectHolder attributes = this.node.bzh.CreateIterator();
			while (attributes.IsDirty())
			{
				TagAttribute attribute = (TagAttribute) attributes.GetObject();
				string name = attribute.J();
				string text = attribute.y();
				if (name.Equals("code"))
				{
					this.codeTemplate = new FormatTemplate(text, this.node);
				}
				else
				{
					throw new ParseFailure(this.GetKeywordName(), "Unknown attribute " + name + ".", this.node);
				}
			}
		}

		/// <summary>Gets the catch exception state.</summary>
		/// <returns>true if a catch exception to this catch element</returns>
		public bool IsCaught()
		{
			bool result = this.caught;
			return result;
		}

		/// <summary>Runs the catch body when the pending exception is caught by this element.</summary>
		/// <param name="context">the current program execution environment.</param>
		/// <exception cref="DetailedException">if an error occurs.</exception>
		public void Execute2(RequestContext context)
		{
			context.SetDepth(this.node.I);
			context.NotifyBegin(this);
			try
			{
				try
				{
					// Returning inside the try still runs the outer finally, so NotifyEnd is sent.
					if (this.pendingError == null)
					{
						return;
					}
					this.caught = CatchKeyword.TryCatchError(this, this.pendingError, context);
					if (this.caught)
					{
						try
						{
							ObjectList children = this.node.L();
							IObjectHolder iterator = children.CreateIterator();
							while (iterator.IsDirty())
							{
								ScriptNode child = (ScriptNode) iterator.GetObject();
								IDataBinding binding = (IDataBinding) child.bzn;
								if (binding != null)
								{
									binding.Execute2(context);
								}
							}
						}
						finally
						{
							// Cleanup runs in a finally block, so PopRequestItem is called and the
							// error item is cleared even when a child binding throws.
							CatchKeyword.Cleanup(this, context);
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

		public static bool TryCatchError(CatchKeyword keyword, DetailedException error, RequestContext context)
		{
			bool result;
			if (error == null)
			{
				result = false;
			}
			else
			{
				// The code is evaluated on the first call and on every call while the template is
				// formatted. For example, a constant code "db" is evaluated once and cached.
				bool cached = !keyword.codeTemplate.IsFormatted() && keyword.code != null;
				if (!cached)
				{
					keyword.code = keyword.codeTemplate.Evaluate(context);
				}
				if (MelmeTroUtils.StringsEqualIgnoreCase(error.GetContext(), keyword.code))
				{
					string message = error.GetMessage();
					string stackTrace = MelmeTroUtils.GetStackTrace(error);
					// Walks the chain of inner exceptions and adds an "InnerException:" section
					// with the message and stack trace for each one. An error with two nested
					// causes therefore yields two such sections.
					Exception current = error;
					while (current.InnerException != null)
					{
						current = current.InnerException;
						stackTrace += Environment.NewLine;
						stackTrace = stackTrace + "InnerException: " + current.Message + Environment.NewLine;
						stackTrace += MelmeTroUtils.GetStackTrace(current);
					}
					MirorelItem requestItem = context.GetRequestItem();
					// The item is named through NextFreeName("_error"), and it is created only the
					// first time this keyword catches an error.
					if (keyword.errorItem == null || keyword.errorItemName == null)
					{
						keyword.errorItemName = context.NextFreeName("_error");
						keyword.errorItem = context.GetOrAddItem(keyword.errorItemName);
					}
					// _description and _message both receive the same text from GetMessage.
					keyword.errorItem.SetAttr("_description", message);
					keyword.errorItem.SetAttr("_message", message);
					keyword.errorItem.SetAttr("_code", error.GetContext());
					keyword.errorItem.SetAttr("_details", error.GetFullMessage());
					keyword.errorItem.SetAttr("_stacktrace", stackTrace);
					// The current request item is attached as a child of the error item, so catch
					// bodies can still reach it through the error item.
					keyword.errorItem.AddChild(requestItem);
					context.SetInput(keyword.errorItem);
					result = true;
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// This expects errorItem to be non-null, which holds only after TryCatchError has returned
		/// true at least once.
		/// </summary>
		public static void Cleanup(CatchKeyword keyword, RequestContext context)
		{
			context.PopRequestItem();
			keyword.errorItem.ClearAttr(null);
			keyword.errorItem.ClearChildren();
		}

		/// <summary>Sets the exception to be caught.</summary>
		/// <param name="error">the exception to be caught.</param>
		public void SetError(DetailedException error)
		{
			// Clearing caught here means IsCaught reports the previous error's result only until
			// the next SetError.
			this.caught = false;
			this.pendingError = error;
		}

		/// <summary>Gets the unique MIRORELCatchKeyWord output caption.</summary>
		/// <returns>the output caption .</returns>
		public string GetKeywordName()
		{
			string result = this.caption;
			return result;
		}

		/// <summary>Generates the compiled code for the catch statement.</summary>
		/// <param name="builder">the program compiler.</param>
		/// <exception cref="DetailedException">if an error occurs.</exception>
		public void Serialize(CodeBuilder builder)
		{
			if (builder is DefaultCodeBuilder)
			{
				this.WriteCatch((DefaultCodeBuilder) builder);
			}
			else
			{
				builder.Unsupported(this.GetKeywordName());
			}
		}

		private void WriteCatch(DefaultCodeBuilder builder)
		{
			if (this.node != null)
			{
				builder.WriteSource(this.node).NewLine();
			}
			object[] arguments = new object[] { this.GetKeywordName(), this.codeTemplate };
			string variable = builder.DeclareVariable("MIRORELCatchKeyWord", arguments);
			builder.EndStatement();
			// Once one emitted catch body starts, caughtEx is true, so later emitted catch blocks
			// that test the same caughtEx name skip.
			string condition = "if (!" + builder.CurrentName("caughtEx") + " && MIRORELCatchKeyWord.Exec({0}, {1}, {2})) ";
			string[] formatArguments = new string[] { variable, builder.CurrentName("exr"), builder.CurrentContextName() };
			builder.WriteFormat(condition, formatArguments).Write("{").NewLine().Indent();
			builder.Write(builder.CurrentName("caughtEx")).Write(" = true").EndStatement();
			builder.Write("try {").NewLine().Indent();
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
			// The body runs inside try and Cleanup inside finally, which mirrors the order
			// Execute2 uses at run time.
			builder.Outdent().Write("} finally {").NewLine().Indent();
			formatArguments = new string[] { variable, builder.CurrentContextName() };
			builder.WriteFormat("MIRORELCatchKeyWord.Cleanup({0}, {1})", formatArguments).EndStatement();
			builder.Outdent().Write("}").NewLine();
			// The two closing braces end the finally block and then the outer if block.
			builder.Outdent().Write("}").NewLine();
		}

	}
}
