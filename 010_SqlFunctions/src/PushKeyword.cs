/*
 * Implements the push script keyword. It selects an item, may mark it, may push a metadata item
 * around the call, and hands the item to context.eo. The constructor maps item and title by name,
 * and any attribute beginning with desc, meta or encod by prefix. Visit wraps PushItem with
 * debugger bookkeeping. Compile emits MIRORELPushKeyWord.Exec; when the element has children,
 * their compiled code is placed in a generated execChildren body.
 */
using System;
using System.Resources;


namespace SqlFunctions
{
	/// <summary>
	/// The <code>K_Push</code> keyword allows us to push an item onto the output stream after it has been 
	/// formatted by some feed formatter.
	/// </summary>
	sealed class PushKeyword : IDocumentVisitor
	{
		string name = null;
		AttributeValue encoding = null;
		AttributeValue description = null;
		AttributeValue item = null;
		AttributeValue metadata = null;
		AttributeValue title = null;
		/// <summary>
		/// The selected item is stored on the keyword instance and replaced on every PushItem call.
		/// </summary>
		AttributeItem currentItem = null;
		ElementNode element;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="node"> the XML element</param>
		public PushKeyword(ElementNode node)
		{
			this.element = node;
			name = Info.ResolveName(node);
			// use enumeration to check attributes
			IValueSource attributes = this.element.cgh.x();
			while (attributes.YO())
			{
				AttributeNode attribute = (AttributeNode)attributes.Yi();
				string attrName = attribute.J();
				string attrValue = attribute.q();

				// Only item and title need a full name match. The others match by lowercase
				// prefix, so "desc", "description" and "DESCRIPTION" all set description.
				if (StringUtil2.J(attrName, "item"))
				{
					item = new AttributeValue(attrValue, this.element);
				}
				else if (StringUtil2.J(attrName, "title"))
				{
					title = new AttributeValue(attrValue, this.element);
				}
				else if (attrName.ToLower().StartsWith("desc"))
				{
					description = new AttributeValue(attrValue, this.element);
				}
				else if (attrName.ToLower().StartsWith("meta"))
				{
					metadata = new AttributeValue(attrValue, this.element);
				}
				else if (attrName.ToLower().StartsWith("encod"))
				{
					encoding = new AttributeValue(attrValue, this.element);
				}
				else
				{
					throw new ScriptException(this.GetName(), "Unknown attribute " + attrName + ".", this.element);
				}
			}
		}

		public void Visit(RequestContext context)
		{
			// setting debugger script item
			context.eG(this.element.P);

			// setting debugger script item
			context.o(this);
			try
			{
				PushItem(this, context);
			}
			catch (LogException ex)
			{
				context.F((IDocumentVisitor)this, ex); //rethrow the MIRORELException
				throw;
			}
			finally
			{
				context.G(this);
			}
		}

		public static void PushItem(PushKeyword keyword, RequestContext context)
		{
			// Set when the encoding attribute evaluates, case-insensitively, to "evdefen". The
			// item then gets _evdefen_description set to "true".
			bool useEvdeFen = false;

			//prepare the item

			if (keyword.encoding != null && keyword.encoding.a(context).ToLower().Equals("evdefen"))
				useEvdeFen = true;

			if (keyword.item != null)
			{
				// The item name is evaluated against the context. An unknown name stops the push
				// with a ScriptException that includes the name.
				keyword.currentItem = context.eb(keyword.item.a(context));
				if (keyword.currentItem == null)
					throw new ScriptException(keyword.GetName(), "No such item " + keyword.item.a(context), keyword.element);
				// When context.bwj.x is set and neither flag 40 nor flag 41 is on, a clone
				// replaces the item and the original loses its child attributes. Any marking below
				// then applies to the clone only.
				if (context.bwj.x &&
					!FeatureFlags.o(40) && !FeatureFlags.o(41))
				{//debugger is on, duplicate the item here
					AttributeItem copy = AttributeItem.CloneWithStorage(keyword.currentItem, true);
					keyword.currentItem.ClearAttr("*");//strip the child items
					keyword.currentItem = copy;
				}
			}
			else
			{
				// Without an item attribute, the item comes from context.l().
				keyword.currentItem = context.l();
			}

			if (useEvdeFen)
			{
				keyword.currentItem.PutAttr("_evdefen_description", "true");
			}

			AttributeItem metadataItem = null;
			if (keyword.metadata != null)
			{
				// An unknown metadata item is silently skipped, so nothing is pushed and nothing
				// is popped.
				metadataItem = context.eb(keyword.metadata.a(context));
				if (metadataItem != null)
					context.eP(metadataItem);
			}
			// The finally block pairs context.z() with the earlier context.eP, even when
			// context.eo throws.
			try
			{
				context.eo(keyword.currentItem);
			}
			finally
			{
				if (metadataItem != null)
				{
					context.z();
				}
			}
		}

		public string GetName()
		{
			string result = name;
			return result;
		}

		public void Compile(CodeBuilder builder)
		{
			if (builder is DefaultCodeBuilder) {
				GenerateCode((DefaultCodeBuilder)builder);
			} else {
				builder.NotSupported(this.GetName());
			}
		}

		private void GenerateCode(DefaultCodeBuilder builder)
		{
			// The raw element is written into the generated code before the call.
			if (this.element != null) {
				builder.AppendRaw(this.element).NewLine();
			}
			builder.Append("MIRORELPushKeyWord.Exec(");
			builder.AppendInvocation("MIRORELPushKeyWord", GetName(), item, title, description, metadata, encoding);

			//debugger related code
			ValueList children = element.W();
			// With child elements, an execChildren method is generated holding each child's
			// compiled code, and children with no cgp are skipped. Without children, a null
			// argument is appended instead.
			if (children.T() > 0) {//if there are more nested elements
				builder.Backtrack(1).Append("/*@*/) {/*@*/").NewLine().Indent();
				builder.Append("/*@*/protected void execChildren/*@*//*#, delegate#*/(MIRORELIntContext ").Append(builder.DeclareContext()).Append(") throws MIRORELException {").NewLine().Indent();
				IValueSource nodes = children.x();
				while (nodes.YO()) {
					ElementNode child = (ElementNode)nodes.Yi();
					IDocumentVisitor visitor = (IDocumentVisitor)child.cgp;
					if (visitor != null) {
						visitor.Compile(builder);
					}
				}
				builder.Outdent().Append("}").NewLine();
				builder.ReleaseContext();
				builder.Outdent().Append("/*@*/}/*@*//*#)#*/");
			} else {
				builder.Backtrack(1).Append("/*#, null#*/)");
			}
			builder.Append(", ");
			builder.AppendContext().Append(")").EndStatement();
		}

		/// <summary>
		/// These are the names under which this keyword is recognised.
		/// </summary>
		internal static KeywordDefinition Info = new KeywordDefinition(
			"push"
			, "mirorel:push"
			, "api:push"
			, "arc:push"
			); // Constants used by current KW class
	}
}
