/*
 * Builds the keyword object for a parsed element and stores it in the element's cgp. Only elements
 * whose name carries a mirorel:, api: or arc: prefix are dispatched. Their name is compared
 * against each keyword definition in a fixed order, and the first match is constructed. An element
 * that already has a cgp is left alone, which lets keyword constructors call this method on
 * neighbouring elements without building them twice.
 */
using System;

namespace SqlFunctions
{
    /// <summary>
    ///MirorelKeyWord is a factory class to create key word object.
    /// </summary>
    internal sealed class StatementFactory
    {
        /// <summary>
        /// Creates a key word object
        /// </summary>
        /// <param name="element">RsElement object for the keyword</param>
        /// <returns>IKeyWord object</returns>
        public static IDocumentVisitor Create(ElementNode element)
        {
	        IDocumentVisitor keyword = null;
	        string name = element.e();
			// Returning null for an element that already has a keyword is what lets LastStatement
			// call Create on element.K() and then read its cgp.
			if (element.cgp != null)
			{
				return null;
			}
			// Only names with an mirorel:, api: or arc: prefix are dispatched. Any other prefix is a
			// parse error.
			if (KeywordDefinition.IsPrefixed(element.x()))
			{
				// The first definition whose Matches accepts the name wins. A name matching two
				// definitions gets the earlier one in this chain.
				if (ElementRules.c.Matches(name))
				{
					keyword = new ElementRules(element);
				}
				else if (qlT.T.Matches(name))
				{
					keyword = new qlT(element);
				}
				else if (qlN.F.Matches(name))
				{
					keyword = new qlN(element);
				}
				else if (qlm.A.Matches(name))
				{
					keyword = new qlm(element);
				}
				else if (CallKeyword.Definition.Matches(name))
				{
					keyword = new CallKeyword(element);
				}
				else if (CheckKeyWord.Definition2.Matches(name))
				{
					keyword = new CheckKeyWord(element);
				}
				else if (EnumElement.bul.Matches(name))
				{
					keyword = new EnumElement(element);
				}
				else if (FirstElement.Descriptor.Matches(name))
				{
					keyword = new FirstElement(element);
				}
				else if (LastStatement.Keyword.Matches(name))
				{
					keyword = new LastStatement(element);
				}
				else if (UnsetKeyword.Definition.Matches(name))
				{
					keyword = new UnsetKeyword(element);
				}
				else if (RequestHelper.T.Matches(name))
				{
					keyword = new RequestHelper(element);
				}
				else if (IncludeDirective.IncludeSpec.Matches(name))
				{
					keyword = new IncludeDirective(element);
				}
				else if (IncludeCDirective.IncludeCSpec.Matches(name))
				{
					keyword = new IncludeCDirective(element);
				}
				else if (MapElement.MapDescriptor.Matches(name))
				{
					keyword = new MapElement(element);
				}
				else if (CacheElement.Definition.Matches(name))
				{
					keyword = new CacheElement(element);
				}
				else if (RuleValidator.i.Matches(name))
				{
					keyword = new RuleValidator(element);
				}
				else if (CaseKeyWord.Definition.Matches(name))
				{
					keyword = new CaseKeyWord(element);
				}
				else if (RenderKeyword.Info.Matches(name))
				{
					keyword = new RenderKeyword(element);
				}
				else if (ScriptBlock.F.Matches(name))
				{
					keyword = new ScriptBlock(element);
				}
				else if (EqualsCondition.Descriptor.Matches(name))
				{
					keyword = new EqualsCondition(element);
				}
				else if (ExistsCondition.Descriptor.Matches(name))
				{
					keyword = new ExistsCondition(element);
				}
				else if (ActionDirective.ActionSpec.Matches(name))
				{
					keyword = new ActionDirective(element);
				}
				else if (NotEqualsCondition.Descriptor.Matches(name))
				{
					keyword = new NotEqualsCondition(element);
				}
				else if (IfKeyWord.Definition.Matches(name))
				{
					keyword = new IfKeyWord(element);
				}
				else if (qlk.B.Matches(name))
				{
					keyword = new qlk(element);
				}
				else if (FinallyElement.Descriptor.Matches(name))
				{
					keyword = new FinallyElement(element);
				}
				else if (ItemParentRules.byw.Matches(name))
				{
					keyword = new ItemParentRules(element);
				}
				else if (PrintKeyword.Info.Matches(name))
				{
					keyword = new PrintKeyword(element);
				}
				else if (CatchKeyWord.Definition.Matches(name))
				{
					keyword = new CatchKeyWord(element);
				}
				else if (qBu.O.Matches(name))
				{
					keyword = new qBu(element);
				}
				else if (PushKeyword.Info.Matches(name))
				{
					// A push element whose attributes include one with a J() value that,
					// lower-cased, starts with "op" becomes a CallKeyword with tracing on instead
					// of a PushKeyword. For example, "Operation" lowers to "operation" and
					// qualifies.
					bool isOperation = false;
					IValueSource attributes = element.cgh.x();
					while (attributes.YO())
					{
						AttributeNode attribute = (AttributeNode)attributes.Yi();
						string code = attribute.J();
						if (code.ToLower().StartsWith("op"))
						{
							isOperation = true;
							break;
						}
					}
					if (isOperation)
					{
						CallKeyword call = new CallKeyword(element);
						call.SetTrace(true);
						keyword = call;
					}
					else
					{
						keyword = new PushKeyword(element);
					}
				}
                else if (MatchElement.MatchDescriptor.Matches(name))
                {
					keyword = new MatchElement(element);
                }
				else if (ContinueStatement.ContinueKeyword.Matches(name))
				{
					keyword = new ContinueStatement(element);
				}
                else if (DefaultStatement.DefaultKeyword.Matches(name))
                {
					keyword = new DefaultStatement(element);
                }
				else if (ScriptElement.ScriptTagDescriptor.Matches(name))
				{
					keyword = new ScriptElement(element);
				}
				else if (ImportDirective.ImportSpec.Matches(name))
				{
					keyword = new ImportDirective(element);
				}
				else if (ValidateKeyword.Definition.Matches(name))
				{
					keyword = new ValidateKeyword(element);
				}
                else if (ConfigKeys.J().ContainsKey(name))
                {
					// Names found as keys in ConfigKeys.J() are tried only after every built-in
					// keyword, so they can never take over a built-in name.
					keyword = new qBq(element);
                }
				else
				{
					// A prefixed name that no definition accepts is a parse error, and no keyword
					// is stored for the element.
					throw new ScriptException("mirorel:parse", "Could not recognize the keyword '" + name + "'. Please verify the keyword name.", element);
				}
			    // cgp is set only after the keyword's constructor returns. A constructor that
			    // throws therefore leaves the element without a keyword.
			    element.cgp = keyword;
			    // When the parent's keyword is an IExpressionVisitor, it is handed this element
			    // through SetElseBranch as soon as the element gets its keyword.
			    if (element.K() != null && element.K().cgp is IExpressionVisitor)
				{
					((IExpressionVisitor) element.K().cgp).SetElseBranch(element);
	            }
			}
			else
			{
			    // This message reports element.x(), which is the value the prefix test examined,
			    // while the message above reports element.e().
			    throw new ScriptException("mirorel:parse", "Could not recognize the keyword '" + element.x() + "'. Please verify the keyword name.", element);
			}
			return keyword;
        }
    }
}
