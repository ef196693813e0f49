/*
 * Turns a parsed script node into its keyword binding and stores the binding on the node. Create
 * checks the prefix, then tries each keyword descriptor in a fixed order and builds the first
 * match, so a keyword claimed by an earlier descriptor never reaches a later one. Push is split by
 * its attributes. Names that are keys of GatewayClient's default attributes fall back to a keyword
 * alias statement. After binding, a parent whose binding is a query visitor is told about the new
 * node.
 */
using System;

namespace SqlFunctions
{
	internal sealed class OperationFactory
	{
		public static IDataBinding Create(ScriptNode node)
		{
			// A node that is already bound returns null, not its binding. This lets LastClause
			// call Create on its parent just to make sure the parent is bound.
			if (node.Binding != null)
			{
				return null;
			}
			// Tags outside the mirorel, api and arc prefixes are rejected before any name lookup.
			if (!KeywordScope.IsScoped(node.GetName()))
			{
				throw new ParseFailure("mirorel:parse", "Could not recognize the keyword '" + node.GetName() + "'. Please verify the keyword name.", node);
			}
			// Matching uses only the local name, so "api:last" and "mirorel:last" both give a
			// LastClause.
			string keyword = node.GetLocalName();
			IDataBinding binding;
			if (InfoCommand.InfoKeyword.Matches(keyword)){binding = new InfoCommand(node);}
			else if (SetElement.Keywords.Matches(keyword)){binding = new SetElement(node);}
			else if (SetBodyElement.Keywords2.Matches(keyword)){binding = new SetBodyElement(node);}
			else if (SetMultipleElement.Keywords.Matches(keyword)){binding = new SetMultipleElement(node);}
			else if (FeedCall.CallKeywords.Matches(keyword)){binding = new FeedCall(node);}
			else if (CheckKeyword.CheckDescriptor.Matches(keyword)){binding = new CheckKeyword(node);}
			else if (EnumerationItem.Descriptor.Matches(keyword)){binding = new EnumerationItem(node);}
			else if (FirstElement.FirstDescriptor.Matches(keyword)){binding = new FirstElement(node);}
			else if (LastClause.KeywordRules.Matches(keyword)){binding = new LastClause(node);}
			else if (UnsetStatement.Descriptor.Matches(keyword)){binding = new UnsetStatement(node);}
			else if (RestrictFilter.Keyword.Matches(keyword)){binding = new RestrictFilter(node);}
			else if (IncludeDirective.Definition.Matches(keyword)){binding = new IncludeDirective(node);}
			else if (IncludeTextDirective.Definition.Matches(keyword)){binding = new IncludeTextDirective(node);}
			else if (MapNode.Descriptor.Matches(keyword)){binding = new MapNode(node);}
			else if (CacheTag.Descriptor.Matches(keyword)){binding = new CacheTag(node);}
			else if (SelectElement.Keywords.Matches(keyword)){binding = new SelectElement(node);}
			else if (CaseKeyword.CaseDescriptor.Matches(keyword)){binding = new CaseKeyword(node);}
			else if (RenderKeyword.Keyword.Matches(keyword)){binding = new RenderKeyword(node);}
			else if (ElseBlock.Definition.Matches(keyword)){binding = new ElseBlock(node);}
			else if (EqualsCondition.EqualsTag.Matches(keyword)){binding = new EqualsCondition(node);}
			else if (ExistsCondition.ExistsTag.Matches(keyword)){binding = new ExistsCondition(node);}
			else if (MissingDirective.Definition.Matches(keyword)){binding = new MissingDirective(node);}
			else if (NotEqualsCondition.NotEqualsTag.Matches(keyword)){binding = new NotEqualsCondition(node);}
			else if (IfKeyword.IfDescriptor.Matches(keyword)){binding = new IfKeyword(node);}
			else if (ThrowElement.Keywords.Matches(keyword)){binding = new ThrowElement(node);}
			else if (FinallyElement.FinallyDescriptor.Matches(keyword)){binding = new FinallyElement(node);}
			else if (TryElement.Keywords.Matches(keyword)){binding = new TryElement(node);}
			else if (PrintKeyword.Keyword.Matches(keyword)){binding = new PrintKeyword(node);}
			else if (CatchKeyword.CatchDescriptor.Matches(keyword)){binding = new CatchKeyword(node);}
			else if (BreakStatement.Info.Matches(keyword)){binding = new BreakStatement(node);}
			else if (PushKeyword.Keyword.Matches(keyword))
			{
				// A push with any attribute whose name starts with "op" in any case, such as
				// "operation" or "OP", becomes a FeedCall with output enabled instead of a
				// PushKeyword. The first such attribute ends the scan.
				bool hasOperation = false;
				IObjectHolder attributes = node.Attributes.CreateIterator();
				while (attributes.IsDirty())
				{
					TagAttribute attribute = (TagAttribute)attributes.GetObject();
					string attributeName = attribute.GetName();
					if (attributeName.ToLower().StartsWith("op"))
					{
						hasOperation = true;
						break;
					}
				}
				if (hasOperation)
				{
					FeedCall call = new FeedCall(node);
					call.SetOutputEnabled(true);
					binding = call;
				}
				else
				{
					binding = new PushKeyword(node);
				}
			}
			else if (MatchNode.Descriptor.Matches(keyword)){binding = new MatchNode(node);}
			else if (ContinueStatement.ContinueKeyword.Matches(keyword)){binding = new ContinueStatement(node);}
			else if (DefaultStatement.DefaultKeyword.Matches(keyword)){binding = new DefaultStatement(node);}
			else if (ScriptNode2.ScriptStrings.Matches(keyword)){binding = new ScriptNode2(node);}
			else if (LibraryImportDirective.Definition.Matches(keyword)){binding = new LibraryImportDirective(node);}
			else if (ValidateStatement.Descriptor.Matches(keyword)){binding = new ValidateStatement(node);}
			else if (GatewayClient.GetDefaultAttributes().ContainsKey(keyword)){binding = new KeywordAliasStatement(node);}
			else
			{
				// Only local names that match no descriptor and are not default attribute keys
				// reach this error, which quotes the local name.
				throw new ParseFailure("mirorel:parse", "Could not recognize the keyword '" + keyword + "'. Please verify the keyword name.", node);
			}
			// The binding is stored only after its constructor returns. The parent visitor sees
			// the node only once it is bound.
			node.Binding = binding;
			if (node.GetParent() != null && node.GetParent().Binding is IQueryVisitor)
			{
				((IQueryVisitor)node.GetParent().Binding).Visit(node);
			}
			return binding;
		}
	}
}
