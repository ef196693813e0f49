/*
 * Implements an enumeration keyword. The constructor reads the tag's attributes into format
 * templates and rejects conflicting combinations. At run time, Enumerate walks one of three
 * sources: a numeric or single-character range, a separated list, or the attributes of an item.
 * For each entry it writes _value, _index and related attributes onto a scratch item, then runs
 * the child nodes through EmitItem. The first-element and last-clause bindings recorded by Visit
 * run once before the first entry and once after the loop, and only when at least one entry was
 * emitted.
 */
using System;

namespace SqlFunctions
{
	// mirorel.enum
	internal sealed class EnumerationItem : IDataBinding, IQueryVisitor
	{
		/// <summary>
		/// Attribute name or pattern to enumerate, from the attr or prefix attribute. At run time
		/// it may carry an item name before a dot.
		/// </summary>
		private FormatTemplate attrTemplate;

		/// <summary>
		/// Names the item whose attributes are enumerated. The value "_" selects the request item.
		/// </summary>
		private FormatTemplate itemTemplate;

		/// <summary>
		/// Namespace whose attributes are enumerated. The constructor forbids combining it with
		/// attrTemplate.
		/// </summary>
		private FormatTemplate namespaceTemplate;

		private ScriptNode node;

		private String keywordName = null;

		/// <summary>
		/// When set, overrides separatorTemplate for the _separator value shown to children. It
		/// does not affect list splitting or value joining.
		/// </summary>
		private FormatTemplate listSeparatorTemplate = null;

		private FormatTemplate recurseTemplate = null;

		private FormatTemplate listTemplate = null;

		private FormatTemplate rangeTemplate = null;

		/// <summary>
		/// Splits list entries and joins multi-valued attributes. It is also the default _separator
		/// value for every entry after the first.
		/// </summary>
		private FormatTemplate separatorTemplate = null;

		/// <summary>
		/// When true, each value of a multi-valued attribute is emitted as its own entry instead of
		/// being joined.
		/// </summary>
		private bool expand = false;

		private FirstElement firstElement = null;

		private LastClause lastClause = null;

		/// <summary>
		/// Scratch item that carries the per-entry attributes the children read. Enumerate creates
		/// it on the first run and reuses it afterwards.
		/// </summary>
		private MirorelItem enumItem = null;

		/// <summary>
		/// Reset at the start of each Enumerate. Set by the first emitted entry; it decides both
		/// the empty first separator and whether AfterItem runs.
		/// </summary>
		private bool started = false;

		/// <summary>
		/// When set, these handlers take priority over the child nodes, firstElement and lastClause
		/// respectively.
		/// </summary>
		private RowHandler childrenHandler = null;

		private RowHandler firstHandler = null;

		private RowHandler lastHandler = null;

		/// <summary>
		/// The constructor derives keywordName from this descriptor and the owner node, and that
		/// name labels every error this class throws.
		/// </summary>
		internal static KeywordScope Descriptor = new KeywordScope("enum", "mirorel:enum", "api:enum", "arc:enum", new String[0]);

		public EnumerationItem(ScriptNode owner)
		{
			node = owner;
			keywordName = Descriptor.QualifiedName(owner);
			// Each recognised attribute sets one template, and the last occurrence wins. Names
			// beginning with "sep" go to separatorTemplate and names beginning with
			// "listseparator" go to listSeparatorTemplate. Any name not matched, other than
			// expand, throws.
			IObjectHolder attributes = node.bzh.CreateIterator();
			while (attributes.IsDirty())
			{
				TagAttribute attribute = (TagAttribute)attributes.GetObject();
				String name = attribute.J();
				String value = attribute.y();
				if (StringSlicer.t(name, "item"))
				{
					itemTemplate = new FormatTemplate(value, node);
				}
				else if (StringSlicer.t(name, "attr") || StringSlicer.t(name, "prefix"))
				{
					attrTemplate = new FormatTemplate(value, node);
				}
				else if (StringSlicer.t(name, "ns"))
				{
					namespaceTemplate = new FormatTemplate(value, node);
				}
				else if (name.StartsWith("sep"))
				{
					separatorTemplate = new FormatTemplate(value, node);
				}
				else if (name.StartsWith("listseparator"))
				{
					listSeparatorTemplate = new FormatTemplate(value, node);
				}
				else if (StringSlicer.t(name, "range"))
				{
					rangeTemplate = new FormatTemplate(value, node);
				}
				else if (StringSlicer.t(name, "list"))
				{
					listTemplate = new FormatTemplate(value, node);
				}
				else if (StringSlicer.t(name, "recurse"))
				{
					recurseTemplate = new FormatTemplate(value, node);
				}
				else
				{
					if (!StringSlicer.t(name, "expand"))
					{
						throw new ParseFailure(GetKeywordName(), "Unknown attribute " + name + ".", node);
					}
					expand = StringSlicer.t(value, "true");
				}
			}
			// The checks run after all attributes are read, so a conflicting combination fails no
			// matter what order the attributes appear in.
			if (namespaceTemplate != null && attrTemplate != null)
			{
				throw new ParseFailure(GetKeywordName(), "An item can be enumerated based on a prefix OR a namespace, not both.", node);
			}
			if (listTemplate != null && (itemTemplate != null || attrTemplate != null || namespaceTemplate != null || rangeTemplate != null))
			{
				throw new ParseFailure(GetKeywordName(), "Only list and separator may be specified when enumerating through a list.", node);
			}
			if (rangeTemplate != null && (itemTemplate != null || attrTemplate != null || namespaceTemplate != null))
			{
				throw new ParseFailure(GetKeywordName(), "Item, prefix or separator should not be specified while enumerating through a range", node);
			}
		}

		/// <summary>
		/// Chooses the _separator for one entry, then runs the children. The separator defaults to
		/// ",", separatorTemplate replaces it, and listSeparatorTemplate replaces that. The first
		/// entry of a run calls BeforeItem and gets an empty separator. Example: three entries with
		/// no templates get "", "," and ",". A BreakException from the children ends only the
		/// current entry, and the caller's loop goes on to the next one.
		/// </summary>
		private static void EmitItem(EnumerationItem owner, RequestContext context)
		{
			try
			{
				String separator = ",";
				if (owner.separatorTemplate != null)
				{
					separator = owner.separatorTemplate.Evaluate(context);
				}
				if (owner.listSeparatorTemplate != null)
				{
					separator = owner.listSeparatorTemplate.Evaluate(context);
				}
				if (!owner.started)
				{
					owner.BeforeItem(context);
					separator = "";
				}
				owner.started = true;
				owner.enumItem.SetAttribute("_separator", separator);
				owner.InvokeChildren(context);
			}
			catch (BreakException)
			{
			}
		}

		private static void EnumerateList(EnumerationItem owner, RequestContext context)
		{
			// The list is re-evaluated on every run. The separator defaults to a newline.
			String list = owner.listTemplate.Evaluate(context);
			String separator = "\n";
			if (owner.separatorTemplate != null)
			{
				separator = owner.separatorTemplate.Evaluate(context);
			}
			// Split takes a char array, so every character of the separator is a delimiter on its
			// own. A separator of ", " therefore splits on both commas and spaces.
			String[] entries = list.Split(separator.ToCharArray());
			// _count is the number of raw pieces, including empty ones. _index is a piece's
			// 1-based raw position, so skipped blanks leave gaps. Example: "a\n\nb" gives _count
			// 3, with a at index 1 and b at index 3.
			owner.enumItem.SetAttribute("_count", "" + entries.Length);
			for (int i = 0; i < entries.Length; i++)
			{
				String entry = entries[i].Trim();
				if (!entry.Equals(""))
				{
					owner.enumItem.SetAttribute("_index", "" + (i + 1));
					owner.enumItem.SetAttribute("_value", entry);
					EnumerationItem.EmitItem(owner, context);
				}
			}
		}

		private static void EnumerateRange(EnumerationItem owner, RequestContext context)
		{
			// A range is either "start..end", split at the first "..", or a lone end value. A lone
			// integer starts at 1 and anything else starts at "a". Example: "5" means 1..5 and "e"
			// means a..e.
			String range = owner.rangeTemplate.Evaluate(context);
			int position = -1;
			String start = null;
			String end = null;
			if ((position = range.IndexOf("..")) != -1)
			{
				start = StringSlicer.g(range, 0, position);
				end = StringSlicer.c(range, position + 2);
			}
			else
			{
				end = range;
				if (MelmeTroUtils.IsInteger(end))
				{
					start = "1";
				}
				else
				{
					start = "a";
				}
			}
			int step;
			int first;
			int last;
			int current;
			// Integer range: the start must also be an integer, or the call throws. The bounds are
			// inclusive in either direction because the loop stops at last + step. Example: "3..1"
			// gives step -1 and emits 3, 2, 1.
			if (MelmeTroUtils.IsInteger(end))
			{
				step = 1;
				first = 0;
				last = MelmeTroUtils.ParseIntOrZero(end);
				if (MelmeTroUtils.IsInteger(start))
				{
					first = MelmeTroUtils.ParseIntOrZero(start);
				}
				else
				{
					throw new ParseFailure(owner.GetKeywordName(), "Invalid range, e.g of valid ranges are 1..20, a..z, A..z, z..a etc :", owner.node);
				}
				if (last < first)
				{
					step = -1;
				}
				for (current = first; current != last + step; current += step)
				{
					owner.enumItem.SetAttribute("_value", "" + current);
					EnumerationItem.EmitItem(owner, context);
				}
			}
			else if (end.Length == 1 && start.Length == 1)
			{
				char firstChar = start[0];
				char lastChar = end[0];
				step = 1;
				if (lastChar < firstChar)
				{
					step = -1;
				}
				for (current = (int)firstChar; current != (int)lastChar + step; current += step)
				{
					owner.enumItem.SetAttribute("_value", "" + (char)current);
					EnumerationItem.EmitItem(owner, context);
				}
			}
			else
			{
				throw new ParseFailure(owner.GetKeywordName(), "Invalid range, e.g of valid ranges are 1..20, a..z, A..z, z..a etc :", owner.node);
			}
		}

		/// <summary>
		/// Wraps Enumerate in begin and end notifications for this binding. A DetailedException is
		/// reported to the context and then rethrown, and the end notification is sent on every
		/// path.
		/// </summary>
		public void Execute2(RequestContext context)
		{
			context.SetDepth(node.I);
			context.NotifyBegin(this);
			try
			{
				Enumerate(this, context);
			}
			catch (DetailedException ex)
			{
				context.ReportError(this, ex);
				throw;
			}
			finally
			{
				context.NotifyEnd(this);
			}
		}

		public static void Enumerate(EnumerationItem owner, RequestContext context)
		{
			// started must be reset here because the same instance can be executed many times.
			owner.started = false;
			// "*" is the default pattern; it sends the attribute branch below to ResolveAllValues.
			String attr = "*";
			String ns = null;
			String tempName = null;
			MirorelItem item = null;
			if (owner.enumItem == null)
			{
				tempName = context.NextFreeName("_enum");
				owner.enumItem = context.GetOrAddItem(tempName);
			}
			// attr may take the form "item.name". The text before the first dot picks the item and
			// the lowercased rest becomes the attribute. Example: "order.Total" gives item "order"
			// and attr "total". If TryGetItem finds nothing, item stays null and the request item
			// is used further down.
			if (owner.attrTemplate != null)
			{
				attr = owner.attrTemplate.Evaluate(context);
				int dot = attr.IndexOf('.');
				if (owner.itemTemplate != null && dot != -1)
				{
					throw new ParseFailure(owner.GetKeywordName(), "You can either specify an item name using the item parameter or as part of the attr parameter but not both. Item parameter specified is " + owner.itemTemplate.Evaluate(context) + " and attr parameter specified is " + attr + ".", owner.node);
				}
				if (dot != -1)
				{
					if (dot == attr.Length - 1)
					{
						throw new ParseFailure(owner.GetKeywordName(), "The attr parameter should not end in '.'", owner.node);
					}
					item = context.TryGetItem(StringSlicer.g(attr, 0, dot));
					attr = StringSlicer.c(attr, dot + 1).ToLower();
				}
			}
			// An explicit item that does not exist throws, unlike the dotted form in attr, which
			// falls back to the request item.
			if (owner.itemTemplate != null)
			{
				String itemName = owner.itemTemplate.Evaluate(context);
				if (itemName.Equals("_"))
				{
					item = context.GetRequestItem();
				}
				else
				{
					item = context.TryGetItem(itemName);
				}
				if (item == null)
				{
					throw new ParseFailure(owner.GetKeywordName(), "The item " + owner.itemTemplate.Evaluate(context) + " does not exist.", owner.node);
				}
			}
			else if (item == null)
			{
				item = context.GetRequestItem();
			}
			if (owner.namespaceTemplate != null)
			{
				ns = owner.namespaceTemplate.Evaluate(context);
			}
			// The scratch item holds the target item as its only child and serves as both input
			// and output of the context while the entries run. The finally block clears it and
			// pops the context's header and request items even if an entry throws.
			owner.enumItem.ClearChildren();
			owner.enumItem.AddChild(item);
			try
			{
			    context.SetInput(owner.enumItem);
			    context.SetOutput(owner.enumItem);
			    // A range takes priority over a list, and either one skips attribute enumeration.
			    if (owner.rangeTemplate != null)
				{
				    EnumerationItem.EnumerateRange(owner, context);
				}
				else if (owner.listTemplate != null)
				{
				    EnumerationItem.EnumerateList(owner, context);
				}
				else
				{
                    ObjectList names = null;
				    // Recursion is on unless recurseTemplate evaluates to "false", in any letter
				    // case.
				    bool recurse = true;
				    if (owner.recurseTemplate != null && owner.recurseTemplate.Evaluate(context).ToLower().Equals("false"))
				    {
				        recurse = false;
				    }
                    // A name ending in "#", or any name not ending in "*", enumerates the values
                    // of a single attribute. The "#" is stripped first. Example: "phone#" with two
                    // values emits _attr "phone#1" and "phone#2". If the name does not parse or
                    // the attribute has no values, nothing is emitted, started stays false and
                    // AfterItem is skipped.
                    if (attr.EndsWith("#") || !attr.EndsWith("*"))
				    {
				        if (attr.EndsWith("#"))
				        {
				            attr = StringSlicer.g(attr, 0, attr.Length - 1);
				        }
                        FieldInfo2 field = MelmeTroUtils.ParseItemNameWithCase(attr, item.GetFlag());
				        if (field != null)
				        {
				            ObjectList values = item.FindValues(field.O, true);
				            if (values != null)
				            {
				                for (int i = 0; i < values.GetCount(); i++)
				                {
				                    owner.enumItem.SetAttribute("_attr", attr + "#" + (i + 1));
				                    owner.enumItem.SetAttribute("_value", (string) values.GetAt(i));
				                    owner.enumItem.SetAttribute("_index", "" + (i + 1));
				                    EnumerationItem.EmitItem(owner, context);
				                }
				            }
				        }
					}
					else
					{
					    // A namespace is passed to ResolveAllValues with an "@" prefix. It can
					    // only coexist with the default "*" attr, because the constructor rejects
					    // a namespace together with a prefix.
					    if (ns != null)
					    {
					        names = item.ResolveAllValues("@" + ns, recurse);
					    }
					    else
					    {
					        names = item.ResolveAllValues(attr, recurse);
					    }
						// Names are sorted before the loop. Names starting with "_" are skipped
						// and do not advance index, so _index counts only the visible attributes
						// in sorted order.
						names.Sort();
						String separator = "\n";
						if (owner.separatorTemplate != null)
						{
							separator = owner.separatorTemplate.Evaluate(context);
						}
						int index = 0;
						for (int i = 0; i < names.GetCount(); i++)
						{
							String name = (String)names.GetAt(i);
							String joined = "";
							if (!name.StartsWith("_"))
							{
								index++;
                                FieldInfo2 field = MelmeTroUtils.ParseItemNameWithCase(name, item.GetFlag());
                                if (field != null)
                                {
                                    ObjectList values = item.FindValues(field.O, true);
                                    if (values != null)
                                    {
                                        // With expand on, each value of a multi-valued attribute
                                        // becomes its own entry. The entries share the same
                                        // _index, _count is the number of values, and _attr is
                                        // "name#j".
                                        if (owner.expand && values.GetCount() > 1)
                                        {
                                            for (int j = 0; j < values.GetCount(); j++)
                                            {
                                                owner.enumItem.SetAttr("_count", "" + values.GetCount());
                                                owner.enumItem.SetAttribute("_attr", name + "#" + (j + 1));
                                                owner.enumItem.SetAttribute("_value", (string) values.GetAt(j));
                                                owner.enumItem.SetAttribute("_index", "" + index);
                                                EnumerationItem.EmitItem(owner, context);
                                            }
                                        }
                                        else
                                        {
                                            // Otherwise the values are joined into one entry with
                                            // the separator, which defaults to a newline. Example:
                                            // values x and y with separator ";" give _value "x;y"
                                            // and _count 2.
                                            for (int j = 0; j < values.GetCount(); j++)
                                            {
                                                if (j > 0)
                                                {
                                                    joined += separator;
                                                }
                                                joined += (string) values.GetAt(j);
                                            }
                                            owner.enumItem.SetAttr("_count", "" + values.GetCount());
                                            owner.enumItem.SetAttr("_attr", name);
                                            owner.enumItem.SetAttr("_value", joined);
                                            owner.enumItem.SetAttr("_index", "" + index);
                                            EnumerationItem.EmitItem(owner, context);
                                        }
                                    }
                                }
							}
						}
					}
				}
			}
			catch (BreakOutsideLoopException)
			{
			}
			finally
			{
				// Passing null to ClearAttr clears the scratch item's attributes, so values from
				// this run do not leak into the next one.
				owner.enumItem.ClearAttr(null);
				owner.enumItem.ClearChildren();
				context.PopHeaderItem();
				context.PopRequestItem();
			}
			// AfterItem runs only when at least one entry was emitted, including when a
			// BreakOutsideLoopException ended the loop early.
			if (owner.started)
			{
				owner.AfterItem(context);
			}
		}

		/// <summary>
		/// Runs childrenHandler when it is set. Otherwise it executes the binding of each child
		/// node in order and skips children whose binding is null.
		/// </summary>
		protected internal void InvokeChildren(RequestContext context)
		{
			if (childrenHandler != null)
			{
				childrenHandler(context);
			}
			else if (node != null)
			{
				ObjectList children = node.L();
				IObjectHolder iterator = children.CreateIterator();
				while (iterator.IsDirty())
				{
					ScriptNode child = (ScriptNode)iterator.GetObject();
					IDataBinding binding = (IDataBinding)child.bzn;
					if (binding != null)
					{
						binding.Execute2(context);
					}
				}
			}
		}

		protected internal void BeforeItem(RequestContext context)
		{
			if (firstHandler != null)
			{
				firstHandler(context);
			}
			else if (firstElement != null)
			{
				firstElement.Execute2(context);
			}
		}

		protected internal void AfterItem(RequestContext context)
		{
			if (lastHandler != null)
			{
				lastHandler(context);
			}
			else if (lastClause != null)
			{
				lastClause.Execute2(context);
			}
		}

		/// <summary>
		/// Records FirstElement and LastClause child bindings so that BeforeItem and AfterItem can
		/// run them. Other children are not affected.
		/// </summary>
		public void Visit(ScriptNode child)
		{
			if (child.bzn is FirstElement)
			{
				node.g(child);
				firstElement = (FirstElement)child.bzn;
			}
			else if (child.bzn is LastClause)
			{
				node.g(child);
				lastClause = (LastClause)child.bzn;
			}
		}

		public String GetKeywordName()
		{
		    String result = keywordName;
			return result;
		}

		/// <summary>
		/// Only a DefaultCodeBuilder can serialise this keyword. Any other builder is told the
		/// keyword is unsupported.
		/// </summary>
		public void Serialize(CodeBuilder builder)
		{
			if (builder is DefaultCodeBuilder)
			{
				WriteCode((DefaultCodeBuilder)builder);
			}
			else
			{
				builder.Unsupported(GetKeywordName());
			}
		}

		/// <summary>
		/// Writes the source node, then a constructor call whose arguments follow the field order
		/// in the list below.
		/// </summary>
		private void WriteCode(DefaultCodeBuilder builder)
		{
			if (node != null)
			{
				builder.WriteSource(node).NewLine();
			}
			builder.Write("MIRORELEnumKeyWord.Exec(");
			builder.WriteConstructorCall("MIRORELEnumKeyWord", new Object[]
			{
				GetKeywordName(),
				itemTemplate,
				attrTemplate,
				namespaceTemplate,
				separatorTemplate,
				listSeparatorTemplate,
				rangeTemplate,
				listTemplate,
				recurseTemplate,
				expand
			});
			ObjectList children = node.L();
			// Each of the three slots, for first, children and last, receives either a method body
			// or a null placeholder. The generated argument list therefore always has the three
			// entries in that order. Every NewContextName call is paired with a ReleaseContextName
			// call after its body.
			if (firstElement != null || children.GetCount() > 0 || lastClause != null)
			{
				builder.Backtrack(1).Write("/*@*/) {/*@*/").NewLine().Indent();
				if (firstElement != null)
				{
					builder.Write("/*@*/protected void execFirst/*@*//*#, delegate#*/(MIRORELIntContext ").Write(builder.NewContextName()).Write(") throws MIRORELException {").NewLine().Indent();
					firstElement.Serialize(builder);
					builder.Outdent().Write("}").NewLine();
					builder.ReleaseContextName();
				}
				else
				{
					builder.Write("/*#, null#*/");
				}
				if (children.GetCount() > 0)
				{
					builder.Write("/*@*/protected void execChildren/*@*//*#, delegate#*/(MIRORELIntContext ").Write(builder.NewContextName()).Write(") throws MIRORELException {").NewLine().Indent();
					IObjectHolder iterator = children.CreateIterator();
					while (iterator.IsDirty())
					{
						ScriptNode child = (ScriptNode)iterator.GetObject();
						IDataBinding binding = (IDataBinding)child.bzn;
						if (binding != null)
						{
							binding.Serialize(builder);
						}
					}
					builder.Outdent().Write("}").NewLine();
					builder.ReleaseContextName();
				}
				else
				{
					builder.Write("/*#, null#*/");
				}
				if (lastClause != null)
				{
					builder.Write("/*@*/protected void execLast/*@*//*#, delegate#*/(MIRORELIntContext ").Write(builder.NewContextName()).Write(") throws MIRORELException {").NewLine().Indent();
					lastClause.Serialize(builder);
					builder.Outdent().Write("}").NewLine();
					builder.ReleaseContextName();
				}
				else
				{
					builder.Write("/*#, null#*/");
				}
				builder.Outdent().Write("/*@*/}/*@*//*#)#*/");
			}
			else
			{
				builder.Backtrack(1).Write("/*#, null, null, null#*/)");
			}
			builder.Write(", ");
			builder.WriteContext().Write(")").EndStatement();
		}
	}
}
