/*
 * Binds the last keyword. The constructor checks its placement and attributes when parsing.
 * Execute2 runs the child bindings in order between begin and end notifications, and Serialize
 * writes the children through a default code builder.
 */
namespace SqlFunctions
{
	/// <summary>
	/// Handles the last keyword, which is only valid inside a call or enum block.
	/// </summary>
	internal sealed class LastClause : IDataBinding
	{
		private ScriptNode node;
		private string keywordName = null;
		public LastClause(ScriptNode node)
		{
			this.node = node;
			this.keywordName = KeywordRules.QualifiedName(node);
			// Creating the parent's binding first ensures its Binding is set before its type is
			// checked. Create leaves a parent that is already bound as it is.
			OperationFactory.Create(this.node.GetParent());
			
			// Only a call or enum parent is allowed. Any other parent fails at parse time with a
			// message such as "mirorel:last can only be within mirorel:call or mirorel:enum.".
			bool insideBlock = this.node.GetParent().Binding is FeedCall || this.node.GetParent().Binding is EnumerationItem;
			if (!insideBlock)
			{
				string keyword = GetKeywordName();
				string[] parts = new string[]
				{
					GetKeywordName(),
					" can only be within ",
					KeywordScope.Qualify(GetKeywordName(), "call"),
					" or ",
					KeywordScope.Qualify(GetKeywordName(), "enum"),
					"."
				};
				throw new ParseFailure(keyword, string.Concat(parts), this.node);
			}
			
			bool noAttributes = node.Attributes == null || node.Attributes.GetCount() == 0;
			// Any attribute at all is rejected, with the qualified keyword name followed by "
			// should not have any attributes."
			if (!noAttributes)
			{
				throw new ParseFailure(GetKeywordName(), GetKeywordName() + " should not have any attributes.", this.node);
			}
		}
		public void Execute2(RequestContext context)
		{
			context.SetDepth(this.node.Line);
			context.NotifyBegin(this);
			
			try
			{
					ObjectList children = this.node.GetChildren();
					IObjectHolder iterator = children.CreateIterator();
					
					while (iterator.IsDirty())
					{
							ScriptNode child = (ScriptNode)iterator.GetObject();
							IDataBinding binding = (IDataBinding)child.Binding;
							
							if (binding != null)
							{
									// Children that have no binding are skipped.
									binding.Execute2(context);
							}
					};
			}
			catch (DetailedException error)
			{
					// Only a DetailedException is reported to the context before it is rethrown;
					// other exceptions pass through unreported. NotifyEnd runs in every case.
					context.ReportError(this, error);
					throw;
			}
			finally
			{
					context.NotifyEnd(this);
			}
		}
		public string GetKeywordName()
		{
			string name = this.keywordName;
			return name;
		}
		public void Serialize(CodeBuilder builder)
		{
			// A builder other than DefaultCodeBuilder gets Unsupported with the keyword name. The
			// default builder writes the keyword as a comment, then each child.
			if (builder is DefaultCodeBuilder){WriteCode((DefaultCodeBuilder)builder);}
			else{builder.Unsupported(GetKeywordName());}
		}
		private void WriteCode(DefaultCodeBuilder builder)
		{
			builder.WriteComment(GetKeywordName()).NewLine();
			ObjectList children = this.node.GetChildren();
			IObjectHolder iterator = children.CreateIterator();
			
			while (iterator.IsDirty())
			{
					ScriptNode child = (ScriptNode)iterator.GetObject();
					IDataBinding binding = (IDataBinding)child.Binding;
					
					if (binding != null)
					{
							binding.Serialize(builder);
					}
			};
		}
		/// <summary>
		/// "last" has no aliases. Its qualified names are "mirorel:last", "api:last" and
		/// "arc:last".
		/// </summary>
		internal static KeywordScope KeywordRules = new KeywordScope("last", "mirorel:last", "api:last", "arc:last", new string[0]);
	}
}
