namespace SqlFunctions
{
using System;

/// <summary>
/// The compiled program code object representing the IF KeyWord.
/// </summary>
internal class IfKeyWord : IDocumentVisitor, IExpressionVisitor
{
			/// <summary>
			/// The quick proc info for the IfKeyWord.
			/// </summary>
			internal static KeywordDefinition Definition = new KeywordDefinition("if", "mirorel:if", "api:if", "arc:if" );

			/// <summary>
			/// The attr attribute.
			/// </summary>
			protected internal AttributeValue TestAttribute;

			/// <summary>
			/// The action attribute.
			/// </summary>
			protected internal String Action;

			/// <summary>
			/// The IfKeyWord's Else KeyWord's child KeyWords.
			/// </summary>
			protected internal IDocumentVisitor ElseBranch;

			/// <summary>
			/// The item attribute.
			/// </summary>
			protected internal AttributeValue ItemAttribute;

			/// <summary>
			/// The value attribute.
			/// </summary>
			protected internal AttributeValue ValueAttribute;

			/// <summary>
			/// The attribute expression.
			/// </summary>
			protected internal AttributeValue ExpressionAttribute;

			/// <summary>
			/// The attribute operator.
			/// </summary>
			protected internal String Operator = "notnull";

			/// <summary>
			/// Expression results are cached process-wide by the evaluated expression text, so one
			/// string always yields its first computed result; this relies on evaluation not
			/// depending on context.
			/// </summary>
			private static LruCache<String, bool> expressionCache = new LruCache<String, bool>();

			/// <summary>
			/// The file, line ,command and scripting language are appended to exceptions thrown while executing the script.
			/// This is useful for error diagnostics when deploying scripts to production.
			/// </summary>
			private String displayName = null;

			/// <summary>
			/// The KeyWord Element node.
			/// </summary>
			protected internal ElementNode Element;

			/// <summary>
			/// Construct a blank if keyword.
			/// </summary>
			public IfKeyWord()
			{
				// The blank constructor leaves Element and every attribute null; it is used by
				// subclasses such as CheckKeyWord that set them themselves.
				displayName = Definition.NameFor("");
			}

			/// <summary>
			/// Compiled if keyword.
			/// </summary>
			/// <param name="a">The source IfKeyWord node.</param>
			public IfKeyWord( ElementNode a)
			{
				Element = a;
				displayName = Definition.ResolveName(a);

				// There are no child ElementNode nodes for this implementation.
				ElseBranch = null;

				// Parse the attributes
				int attrCount = 0;

				IValueSource attrNames = Element.Attributes.Enumerate();
				while (attrNames.MoveNext())
				{
					AttributeNode attr = (AttributeNode)attrNames.GetCurrent();

						String name = attr.GetName();

						String value = attr.GetValue();

						// Attribute names here are case-insensitive, unlike the case and catch
						// keywords.
						if (StringUtil2.EqualsIgnoreCase(name, "attr"))
						{
								this.TestAttribute = new AttributeValue(value, Element);
						}
						else if (StringUtil2.EqualsIgnoreCase(name, "value"))
						{
								ValueAttribute = new AttributeValue(value, Element);
						}
						else if (StringUtil2.EqualsIgnoreCase(name, "action"))
						{
								Action = value;
						}
						else if (StringUtil2.EqualsIgnoreCase(name, "item"))
						{
								ItemAttribute = new AttributeValue(value, Element);
						}
						else if (StringUtil2.EqualsIgnoreCase(name, "operator"))
						{
								// The operator is lowercased so the comparisons below can use
								// exact lowercase names.
								Operator = StringUtil.ToLower(value);
						}
						else if (StringUtil2.EqualsIgnoreCase(name, "exp"))
						{
								ExpressionAttribute = new AttributeValue(value, Element);
						}
						else
						{
							throw new ScriptException(displayName, "Unknown attribute " + name + ".", Element);
						}

					attrCount++;
				}

				// One of attr or exp is required; when exp is given, EvaluateCondition ignores
				// attr, item, value and operator.
				if (this.TestAttribute == null && ExpressionAttribute == null)
				{
					throw new ScriptException(displayName, "Attribute 'attr' or 'exp' must be specified for " + displayName + ".", Element);
				}
			}

			/// <summary>
			/// Evaluates the attribute based on the comparision operator specified.
			/// </summary>
			private bool Compare ( String b, String c)
			{
				bool returnVal = false;

				// Equality operators compare the strings; b must be non-null or Equals throws.
				if (Operator.Equals( "equals"))
				{
					return b.Equals(c);
				}
				if (Operator.Equals( "equalsignorecase"))
				{
					return StringUtil2.EqualsIgnoreCase(b, c);
				}
				else if (Operator.Equals( "notequals"))
				{
					return !b.Equals(c);
				}
				else if (Operator.Equals( "notequalsignorecase"))
				{
					return !StringUtil2.EqualsIgnoreCase(b, c);
				}
				else
				{
					// The relational operators try a numeric comparison first, so "10" is greater
					// than "9"; if either side fails to parse they fall back to ordinal string
					// comparison, where "10" is less than "9".
					try
					{
						double d1 = double.Parse(b);
						double d2 = double.Parse(c);
						if (Operator.Equals( "lessthan"))
						{
							if (d1 < d2)
							{
								return true;
							}
						}
						else if (Operator.Equals( "greaterthan"))
						{
							if (d1 > d2)
							{
								return true;
							}
						}
					}
					catch (Exception)
					{
						if (Operator.Equals( "lessthan"))
						{
							if (b.CompareTo(c) < 0)
							{
								returnVal = true;
							}
						}
						else if (Operator.Equals( "greaterthan"))
						{
							if (b.CompareTo(c) > 0)
							{
								returnVal = true;
							}
						}
					}
					// Any operator not named above returns false, as does a numeric comparison
					// that does not hold.
					return returnVal;
				}
			}

			/// <summary>
			/// Executes the child KeyWords if the condition holds, or else the Else branch.
			/// </summary>
			public virtual void Visit(RequestContext c)
			{
				c.SetLocation(Element.Location);
        c.Enter(this);
        try
        {
          if (this.Evaluate(c))
          {
            ValueList commands = Element.GetChildren();
            IValueSource enumX = commands.Enumerate();
            while (enumX.MoveNext())
            {
              ElementNode child = (ElementNode) enumX.GetCurrent();
              IDocumentVisitor visitor = (IDocumentVisitor) child.Compiled;
              if (visitor != null)
                visitor.Visit(c);
            }

            // Break and continue are raised as exceptions after the body, so they only take effect
            // when the condition held.
            if (Action != null)
            {
              if (StringUtil2.EqualsIgnoreCase(Action, "break"))
                throw new BreakException(Element);

              if (StringUtil2.EqualsIgnoreCase(Action, "continue"))
                throw new BreakStatement(Element);
            }
          }
          else if (ElseBranch != null)
          {
            ElseBranch.Visit(c);
          }
        }
        catch (LogException e)
        {
          c.OnError((IDocumentVisitor) this, e);
          throw;
        }
        finally
        {
          c.Exit(this);
        }
			}

			protected internal virtual bool Evaluate( RequestContext A_0)
			{
				return IfKeyWord.EvaluateCondition(this, A_0);
			}

			public static bool EvaluateCondition(IfKeyWord keyword, RequestContext rctx)
			{
				bool returnVal = false;

				if (keyword.ExpressionAttribute != null)
				{
					  String attr = keyword.ExpressionAttribute.Evaluate(rctx);

					  // An empty expression is false and is never parsed or cached.
					  if (StringUtil.IsEmpty(attr))
						  return false;

						bool[] b = new bool[] {false};
						if (IfKeyWord.expressionCache.TryGet(attr, b))
						{
							return b[0];
						}

						ExpressionNode x = null;
						try
						{
						  x = ExpressionNode.ParseTokens(attr, 1);
						}
						catch (ExpressionException oex)
						{
						  throw new ScriptException(keyword.GetName(), "Cannot parse expression: " + attr + ". Error: " + StringUtil.GetMessage(oex), keyword.Element);
						}

						if (x != null)
						{
							  String value = null;
							  try
							  {
								value = x.EvaluateToString(( String[]) null);
							  }
							  catch (ExpressionException oex)
							  {
								throw new ScriptException(keyword.GetName(), "Failed to eval expression: " + attr + ". Error: " + StringUtil.GetMessage(oex), keyword.Element);
							  }
							  try
							  {
								// A value that is not a recognised boolean counts as true when it
								// is non-empty.
								returnVal = StringUtil.ToBoolean(value, false);
							  }
							  catch (MessageException)
							  {
								returnVal = !StringUtil.IsEmpty(value);
							  }

							  IfKeyWord.expressionCache.Put(attr, returnVal);
						}

					// fast return.
					return returnVal;
				}

				// If expression construct not specified for compare, use the traditional function checks.

				AttributeItem varReader = null;
				String str1 = null;

				if (keyword.ItemAttribute != null)
				{
					varReader = rctx.GetItem(keyword.ItemAttribute.Evaluate(rctx));
				}

				if (keyword.TestAttribute != null)
				{
					int atIdx = -1;
					// "item.attr" splits at the first dot: "row.name" reads attribute "name" of
					// item "row", overriding any item attribute.
					atIdx = keyword.TestAttribute.Evaluate(rctx).IndexOf('.');
					if (atIdx != -1)
					{
						varReader = rctx.GetItem(keyword.TestAttribute.Evaluate(rctx).Substring(0, atIdx));
						str1 = keyword.TestAttribute.Evaluate(rctx).Substring(atIdx + 1);
					}
					else
					{
						str1 = keyword.TestAttribute.Evaluate(rctx);
						if (keyword.ItemAttribute == null)
						{
						  // With no dot and no item attribute, the attribute is read from the
						  // current item.
						  varReader = rctx.GetCurrentItem();
						}
					}
				}

				// When no item is found only null (true), hasvalue (false) and notnull (false) are
				// allowed; other operators throw.
				if (varReader == null)
				{
					// If there is no item that indicates an item was not specified OR there is an attempt to perform an operation on a non-existent item.
					if (keyword.Operator.Equals("null"))
					{
						//If the operator was null, return true here.
							returnVal = true;
					}
					else if (keyword.Operator.Equals("hasvalue"))
					{
							returnVal = false;
					}
					else if (!keyword.Operator.Equals("notnull"))
					{
						// If not notnull throw an error that we cannot find the attribute
						String attrName = "";
						if (keyword.ItemAttribute != null)
						{
						  attrName = "Item " + keyword.ItemAttribute.Evaluate(rctx);
						}
						else if (keyword.TestAttribute != null)
						{
						  attrName = "Attribute " + keyword.TestAttribute.Evaluate(rctx);
						}
						throw new ScriptException(keyword.GetName(), attrName + " does not exist, only null and notnull operators can be evaluated.", keyword.Element);
					}
				}
				else if (str1 != null)
				{
					String value = null;
					int attrCnt = varReader.GetValueCount(str1);
					String[] value1 = new String[1];
				  String valueSt1 = null;
					if (keyword.ValueAttribute != null)
					{
						valueSt1 = keyword.ValueAttribute.Evaluate(rctx);
					}
					value1[0] = valueSt1;
					// A comparison operator is applied only when the attribute exists and a value
					// was given; otherwise the operator checks below apply.
					if (attrCnt > 0 &&  value1[0] != null)
					{
						value = varReader.GetAttr(str1);
						returnVal = keyword.Compare(value, value1[0]);
					}
					else if (keyword.Operator.Equals("null"))
					{
						if (attrCnt == 0)
						{
							returnVal = true;
						}
					}
					else if (keyword.Operator.Equals("notnull"))
					{
						if (attrCnt > 0)
						{
							returnVal = true;
						}
					}
					else if (keyword.Operator.Equals("hasvalue"))
					{
						value = varReader.GetAttr(str1);
						if (value != null &&
							!value.Equals(""))
						{
							returnVal = true;
						}
					}
					else
					{
						// value is always null on this path, so when the attribute has at most one
						// value the message blames the missing attribute.
						if (attrCnt > 1)
						{
							throw new ScriptException(keyword.GetName(), "The attribute '" + str1 + "' has more than one value. It cannot be compared with a single value.", keyword.Element);
						}
						else if (value == null)
						{
							throw new ScriptException(keyword.GetName(), "The attribute '" + str1 + "' does not exist.", keyword.Element);
						}
						else
						{
							throw new ScriptException(keyword.GetName(), "The value '" + keyword.ValueAttribute + "' against which the attribute '" + str1 + "' was being compared evaluates to null.", keyword.Element);
						}
					}
				}
				else //Item != null
				{
					// An item alone without an attribute supports only notnull (true) and null
					// (false).
					if (keyword.Operator.Equals("notnull"))
					{
						returnVal = true;
					}
					else if (!keyword.Operator.Equals("null"))
					{
						throw new ScriptException(keyword.GetName(), "Only null and notnull operators can be evaluated on items, attribute must be specifed for other operators.", keyword.Element);
					}
				}

			return returnVal;
			}

			/// <summary>
			/// Sets the else command.
			/// </summary>
			public void SetElseBranch ( ElementNode b)
			{
				if (b.Compiled is ScriptBlock)
				{
					// The else block is detached from the if's children so it does not also run as
					// part of the true branch.
					Element.RemoveChild(b);
					ElseBranch = (ScriptBlock) b.Compiled;
				}
			}

			/// <summary>
			/// Returns the file, line and scripting language append to exceptions thrown during
			/// execution to aid in debugging of scripts when deploying them to production.
			/// </summary>
			/// <returns>A string value indicating the file, line and scripting language.</returns>
			public virtual string GetName ()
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
					EmitIf((DefaultCodeBuilder) b);
				}
				else
				{
					b.NotSupported(this.GetName());
				}
			}


			/// <summary>
			/// Appends C# code to invoke this KeyWord on thru the call stack.
			/// </summary>
			private void EmitIf ( DefaultCodeBuilder b)
			{
				if (Element != null)
          b.AppendRaw(Element).NewLine();

				this.EmitOpen(b);

				ValueList commands = Element.GetChildren();
				IValueSource enumX = commands.Enumerate();
				while (enumX.MoveNext())
				{
					ElementNode child = (ElementNode) enumX.GetCurrent();
					IDocumentVisitor visitor = (IDocumentVisitor) child.Compiled;
					if (visitor != null)
						visitor.Compile(b);
				}

				if (Action != null)
				{
					if (StringUtil2.EqualsIgnoreCase(Action, "break"))
						b.Append("throw new MIRORELBreakException(null)").EndStatement();

					if (StringUtil2.EqualsIgnoreCase(Action, "continue"))
						b.Append("throw new MIRORELContinueException(null)").EndStatement();
				}

				if (ElseBranch != null)
				{
					b.Outdent().Append("} else {").NewLine().Indent();
					ElseBranch.Compile(b);
				}

				b.Outdent().Append("}").NewLine();
			}

			protected internal virtual void EmitOpen ( DefaultCodeBuilder b)
			{
				b.Append("if (MIRORELIfKeyWord.Exec(");
				// Every attribute plus the action is passed so the generated runtime condition
				// matches EvaluateCondition.
				b.AppendInvocation("MIRORELIfKeyWord", this.GetName(), ItemAttribute, TestAttribute, Operator, ValueAttribute, ExpressionAttribute, Action).Append(", ");
				b.AppendContext().Append(")) {").NewLine().Indent();
			}
}
}
