namespace SqlFunctions
{
using System;

/// <summary>
/// The compiled program code object representing the catch KeyWord.
/// </summary>
internal sealed class CatchKeyWord : IDocumentVisitor
{
			/// <summary>
			/// This quick proc info for this KeyWord proc.
			/// </summary>
			internal static KeywordDefinition Definition = new KeywordDefinition("catch", "mirorel:catch", "api:catch", "arc:catch" );

			/// <summary>
			/// The code attribute of the catch KeyWord.
			/// </summary>
			private AttributeValue codeAttr;

			/// <summary>
			/// The item that holds the details of the caught error.
			/// </summary>
			private AttributeItem errorItem;

			/// <summary>
			/// The element of the catch KeyWord.
			/// </summary>
			private ElementNode element;

			/// <summary>
			/// The cached error code.
			/// </summary>
			private String cachedCode;

			/// <summary>
			/// The file, line ,command and scripting language are appended to exceptions thrown while executing the script.
			/// This is useful for error diagnostics when deploying scripts to production.
			/// </summary>
			private String displayName = null;

			/// <summary>
			/// The LogException to be caught.
			/// </summary>
			private LogException pendingException;

			/// <summary>
			/// Whether the pending exception was caught.
			/// </summary>
			private bool caught = false;

			/// <summary>
			/// The unique name of the item that holds the details of the caught error.
			/// </summary>
			private String errorItemName = null;

			/// <summary>
			/// Construct a Compiled CatchKeyWord from the Source CatchKeyWord.
			/// </summary>
			/// <param name="a">Source CatchKeyWord.</param>
			public CatchKeyWord( ElementNode a)
			{
				// The element is kept for attribute errors and for enumerating the handler's
				// children.
				element = a;
				displayName = Definition.ResolveName(a);
				caught = false;
				StatementFactory.Create(element.GetParent());

				// A catch is only valid directly under a call, an item parent, a render or a
				// script element.
				bool allowedChild = CallKeyword.Definition.Matches( element.GetParent().GetLocalName()) || ItemParentRules.Definition.Matches( element.GetParent().GetLocalName()) || RenderKeyword.Info.Matches( element.GetParent().GetLocalName()) || ScriptElement.ScriptTagDescriptor.Matches( element.GetParent().GetLocalName());
				if (!allowedChild)
				{
					throw new ScriptException(this.GetName(), this.GetName() + " is not allowed as a child of " + element.GetParent().GetQualifiedName() + ".", element);
				}

				// Parse the attributes
				int attrCount = 0;

				// Default to catch all.
				codeAttr = new AttributeValue("*", element);

				IValueSource attrNames = element.Attributes.Enumerate();
				while (attrNames.MoveNext())
				{
					AttributeNode attr = (AttributeNode)attrNames.GetCurrent();

						String name = attr.GetName();

						String value = attr.GetValue();

						// Code is the only attribute accepted, and the name is compared
						// case-sensitively.
						if (name.Equals( "code"))
						{
								codeAttr = new AttributeValue(value, element);
						}
						else
						{
							throw new ScriptException(this.GetName(), "Unknown attribute " + name + ".", element);
						}

					attrCount++;
				}
			}

			/// <summary>
			/// Returns a boolean flag indicating whether this CatchKeyWord is to execute.
			/// </summary>
			/// <returns>Returns true if the CatchKeyWord is to execute; false otherwise.</returns>
			public bool IsCaught()
			{
				return caught;
			}

			/// <summary>
			/// Executes the KeyWords within the catch KeyWord if the pending exception is caught.
			/// </summary>
			public void Visit(RequestContext a)
			{
        a.SetLocation(element.Location);
        a.Enter(this);
        try
        {
          // Without a pending exception the body is skipped entirely, so a catch with nothing set
          // is a no-op.
          if (this.pendingException == null)
            return;
          caught = HandleException(this, this.pendingException, a);
          if (caught)
          {
            try
            {
              ValueList children = element.GetChildren();
              IValueSource enumX = children.Enumerate();
              while (enumX.MoveNext())
              {
                ElementNode child = (ElementNode) enumX.GetCurrent();
                IDocumentVisitor visitor = (IDocumentVisitor) child.Compiled;
                if (visitor != null)
                  visitor.Visit(a);
              }
            }
            finally
            {
              // Cleanup runs only when the error was caught, since only then was the error item
              // pushed.
              Cleanup(this, a);
            }
          }
        }
        catch (LogException e)
        {
          a.OnError((IDocumentVisitor) this, e);
          throw;
        }
        finally
        {
          a.Exit(this);
        }
			}

      public static bool HandleException(CatchKeyWord keyword, LogException exception, RequestContext rctx)
			{
				if (exception == null)
				{
					// A null exception is never treated as caught.
					return false;
				}

	            // compare the errors with error codes.
				if (keyword.codeAttr.IsDynamic() || keyword.cachedCode == null)
				{
					  keyword.cachedCode = keyword.codeAttr.Evaluate(rctx);
				}

				if (TextUtil2.IsMatch(exception.GetSource(), keyword.cachedCode))
				{
					  String message = exception.GetBaseMessage();
					  String detailsStackTrace = TextUtil2.GetStackTrace(exception);
					  Exception innerExcp = exception;

					  // Each inner exception's message and stack trace are appended in order from
					  // the outermost to the innermost, so the script sees the whole chain.
					  while (innerExcp.InnerException != null)
					  {
						innerExcp = innerExcp.InnerException;
						detailsStackTrace += System.Environment.NewLine;
						detailsStackTrace += "InnerException: " +  innerExcp.Message + System.Environment.NewLine;
						detailsStackTrace += TextUtil2.GetStackTrace(innerExcp);
					  }

					  AttributeItem varReader = rctx.GetCurrentItem();
					  // Define the variable and also return the variable for quick access later.
					  if (keyword.errorItem == null || keyword.errorItemName == null)
					  {
						  keyword.errorItemName = rctx.CreateUniqueName("_error");
						  keyword.errorItem = rctx.DefineItem(keyword.errorItemName);
					  }
					  keyword.errorItem.SetAttr("_description", message);
					  keyword.errorItem.SetAttr("_message", message);
					  keyword.errorItem.SetAttr("_code", exception.GetSource());
					  keyword.errorItem.SetAttr("_details", exception.GetFullMessage());
					  keyword.errorItem.SetAttr("_stacktrace", detailsStackTrace);

					  // The current item is attached as a child, so the handler body can still
					  // reach the item that was active when the error occurred.
					  keyword.errorItem.AddChild( varReader);

					  // Pushing makes the error item current for the handler body; Cleanup must
					  // pop it to restore the previous item.
					  rctx.PushItem( keyword.errorItem);

					  return true;
				}

				return false;
			}

			public static void Cleanup(CatchKeyWord keyword, RequestContext rctx)
			{
				// Attributes and children are cleared after popping, so the reused item carries no
				// details of one error into the next.
				rctx.PopItem();
					keyword.errorItem.ClearAttr((String) null);
				keyword.errorItem.ClearChildren();
			}

			/// <summary>
			/// Sets the LogException to be caught.
			/// </summary>
			/// <param name="a">The LogException instance to be caught.</param>
			public void SetPendingException( LogException a)
			{
				// Resetting caught means IsCaught reports only the outcome for the newly set
				// exception.
				caught = false;
				this.pendingException = a;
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
					EmitCatch((DefaultCodeBuilder) b);
				}
				else
				{
					b.NotSupported(this.GetName());
				}
			}

			/// <summary>
			/// Appends C# code to invoke this KeyWord on thru the call stack.
			/// </summary>
			private void EmitCatch ( DefaultCodeBuilder b)
			{
				if (element != null)
          b.AppendRaw(element).NewLine();

        String keywordVar = b.DeclareVariable("MIRORELCatchKeyWord", this.GetName(), codeAttr);
				b.EndStatement();

				// The generated caughtEx flag lets only the first matching catch run among several
				// emitted in sequence.
				b.AppendFormat("if (!" + b.ResolveName( "caughtEx") + " && MIRORELCatchKeyWord.Exec({0}, {1}, {2})) ", keywordVar, b.ResolveName( "exr"), b.ResolveContext()).Append("{").NewLine().Indent();
				b.Append(b.ResolveName( "caughtEx")).Append(" = true").EndStatement();

				b.Append("try {").NewLine().Indent();

				ValueList commands = element.GetChildren();
				IValueSource enumX = commands.Enumerate();
				while (enumX.MoveNext())
				{
					ElementNode child = (ElementNode) enumX.GetCurrent();
					IDocumentVisitor visitor = (IDocumentVisitor) child.Compiled;
					if (visitor != null)
						visitor.Compile(b);
				}

				// The emitted finally mirrors Visit: the error item is popped even if the handler
				// body throws.
				b.Outdent().Append("} finally {").NewLine().Indent();

				b.AppendFormat("MIRORELCatchKeyWord.Cleanup({0}, {1})", keywordVar, b.ResolveContext()).EndStatement();

				b.Outdent().Append("}").NewLine();

				b.Outdent().Append("}").NewLine();
			}
}
}
