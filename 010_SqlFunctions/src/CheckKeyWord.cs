namespace SqlFunctions
{

using System;

/// <summary>
/// The compiled program code object representing the Check KeyWord.
/// </summary>
internal sealed class CheckKeyWord : IfKeyWord
{
			/// <summary>
			/// The quick proc info for the CheckKeyWord.
			/// </summary>
			internal static KeywordDefinition Definition2 = new KeywordDefinition("check", "mirorel:check", "api:check", "arc:check" );

			/// <summary>
			/// The file, line ,command and scripting language are appended to exceptions thrown while executing the script.
			/// This is useful for error diagnostics when deploying scripts to production.
			/// </summary>
			private String checkName = null;

			/// <summary>
			/// The value attribute.
			/// </summary>
			private AttributeValue valueTest = null;

			/// <summary>
			/// Compiled check keyword.
			/// </summary>
			/// <param name="b">The source checkKeyWord node.</param>
			public CheckKeyWord( ElementNode b)
			{
				Element = b;
				// The if constructor is not used, so this keyword keeps its own display name and
				// attribute parsing.
				checkName = Definition2.ResolveName(b);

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

						if (StringUtil2.EqualsIgnoreCase(name, "attr"))
						{
								this.TestAttribute = new AttributeValue(value, Element);
						}
						else if (StringUtil2.EqualsIgnoreCase(name, "item"))
						{
								ItemAttribute = new AttributeValue(value, Element);
						}
						else if (StringUtil2.EqualsIgnoreCase(name, "action"))
						{
								Action = value;
						}
						else if (StringUtil2.EqualsIgnoreCase(name, "value"))
						{
								valueTest = new AttributeValue(value, Element);
						}
						else
						{
							throw new ScriptException(checkName, "Unknown attribute " + name + ".", Element);
						}

					attrCount++;
				}

				// The operator is fixed to hasvalue: a checked attribute passes only when it
				// exists with a non-empty value.
				Operator = "hasvalue";

				if (this.TestAttribute == null && valueTest == null)
				{
					throw new ScriptException(checkName, "Attribute 'attr' or 'value' must be specified for " + checkName + ".", Element);
				}
				// Value and attr are exclusive because EvaluateCheck ignores attr once value is
				// given.
				if (valueTest != null && this.TestAttribute != null)
				{
					throw new ScriptException(checkName, "If 'value' is specified 'attr' may not be specfied in " + checkName + ".", Element);
				}
			}

			protected internal override bool Evaluate( RequestContext A_0)
			{
				return CheckKeyWord.EvaluateCheck(this, A_0);
			}

			public static bool EvaluateCheck(CheckKeyWord keyword, RequestContext rctx)
			{
				if (keyword.valueTest == null)
				{
					return IfKeyWord.EvaluateCondition(keyword, rctx);
				}
				String value = keyword.valueTest.Evaluate(rctx);
				// A value check fails on null, empty or "false" in any case; "0" or "no" still
				// pass.
				return (value != null && !value.Equals("") && !StringUtil2.EqualsIgnoreCase(value, "false"));
			}

			/// <summary>
			/// Returns the file, line and scripting language append to exceptions thrown during
			/// execution to aid in debugging of scripts when deploying them to production.
			/// </summary>
			/// <returns>A string value indicating the file, line and scripting language.</returns>
			public override string GetName ()
			{
				return checkName;
			}

			/// <summary>
			/// Appends C# code to invoke this KeyWord on thru the call stack.
			/// </summary>
			protected internal override void EmitOpen ( DefaultCodeBuilder b)
			{
				b.Append("if (MIRORELCheckKeyWord.Exec(");
				// valueTest is passed in addition to the if arguments so the generated check takes
				// the same branch as EvaluateCheck.
				b.AppendInvocation("MIRORELCheckKeyWord", this.GetName(), ItemAttribute, TestAttribute, Operator, ValueAttribute, ExpressionAttribute, Action, valueTest).Append(", ");
				b.AppendContext().Append(")) {").NewLine().Indent();
			}
}
}
