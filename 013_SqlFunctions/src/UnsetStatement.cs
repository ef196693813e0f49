/*
 * Implements two script statements, unset and validate, plus a background event queue. Each
 * statement parses its tag attributes into templates once at construction; Execute2 then evaluates
 * them against a RequestContext, and Serialize emits equivalent generated code. EventDispatcher
 * appends QueuedEvent objects to an ObjectList it shares with one EventProcessor, and starts a
 * worker thread running ProcessQueue whenever none is running. The worker takes events from the
 * front of that list, sends each through the gateway, and queues an error event for the default
 * realm when a send fails. The list object is both the event store and the lock for every access
 * to it.
 */
using System;

namespace SqlFunctions {



/// <summary>
/// an element for a mirorel:unset function
/// </summary>
internal sealed class UnsetStatement : IDataBinding {

	/// <summary>
	/// Shared by all instances; QualifiedName resolves the keyword name used in error messages and
	/// generated code for a given node.
	/// </summary>
	internal static KeywordScope Descriptor = new KeywordScope("unset", "mirorel:unset", "api:unset", "arc:unset", new string[0]);

	private FormatTemplate item; // A dynamic string for item to be unset
	private FormatTemplate attr; // A dynamic string for attribute to be unset
	private FormatTemplate ns; // A dynamic string for namespace decl to be unset
	private ScriptNode element;

	private string keywordName = null;


	/// <summary>
	/// Only item, attr and ns are accepted; any other attribute throws ParseFailure while the
	/// script is parsed, before anything runs. None is required, so a template that is not given
	/// stays null.
	/// </summary>
	public UnsetStatement(ScriptNode node) {
		element = node;
		keywordName = Descriptor.QualifiedName(node);

		IObjectHolder attributes = element.bzh.f();

		while (attributes.IsDirty()) {

			TagAttribute attribute = (TagAttribute)attributes.GetObject();

			var name = attribute.J();

			var value = attribute.y();

			if (StringSlicer.t(name, "item")) {
				item = new FormatTemplate(value, element);
			} else
			if (StringSlicer.t(name, "attr") ) {
				attr = new FormatTemplate(value, element);
			} else
			if (StringSlicer.t(name, "ns")) {
				ns = new FormatTemplate(value, element);
			} else {
				throw new ParseFailure(GetKeywordName(), "Unknown attribute \"" + name + "\".", element);
			}
		}

	}



	/// <summary>
	/// NotifyEnd is in finally so every NotifyBegin gets its matching end even on failure;
	/// DetailedException is reported to the context and then rethrown to the caller.
	/// </summary>
	public void Execute2(RequestContext context) {
		context.SetDepth(element.I);

		context.NotifyBegin(this);

		try {
			Apply(this, context);
		} catch (DetailedException exc) {
			context.ReportError(this, exc);
			throw;
		} finally {
			context.NotifyEnd(this);
		}

	}

	/// <summary>
	/// Without item, the target is the header item. An attr of the form "cfg.user" replaces that
	/// target with item "cfg" and clears attribute "user". Only the first dot splits, so "a.b.c"
	/// names item "a" and attribute "b.c".
	/// </summary>
	public static void Apply(UnsetStatement statement, RequestContext context) {
		MirorelItem target = null;
		string attrName = null;

		if (statement.item != null) {
			target = context.TryGetItem(statement.item.Evaluate(context));
		} else {
			target = context.GetHeaderItem();
		}

		if (statement.attr != null) {
			attrName = statement.attr.Evaluate(context);

			int dot = 0;
			if ((dot = attrName.IndexOf('.')) != -1) {
				target = context.TryGetItem(StringSlicer.g(attrName, 0, dot));
				attrName = StringSlicer.c(attrName, dot + 1);
			}
		}

		if (statement.ns != null) {
			// The evaluated ns text is parsed, and its W and X values are passed to
			// RemoveExtraAttr; nothing is removed when no target was found.
			AttributeWriter declaration = new AttributeWriter(statement.ns.Evaluate(context));

			if (declaration != null) {
				if (target != null) {
					target.RemoveExtraAttr(declaration.W, declaration.X);
				}
			} else {
				throw new ParseFailure(statement.GetKeywordName(), "Invalid namespace declaration: " + statement.ns.Evaluate(context), statement.element);
			}
		}

		// Clearing an attribute takes precedence; the whole item is removed only when item was
		// given without attr. Item names starting with "_" are refused at run time.
		if (target != null) {
			if (attrName != null) {
				target.ClearAttr(attrName);
			} else if (statement.item != null) {
				if (statement.item.Evaluate(context).StartsWith("_")) {
					throw new ParseFailure(statement.GetKeywordName(), "You cannot delete an item whose name start with _ :" + statement.item.Evaluate(context), statement.element);
				}

				context.RemoveRootItem(statement.item.Evaluate(context));
			}
		}

	}



	public string GetKeywordName() {
		var name = keywordName;
		return name;
	}


	/// <summary>
	/// Only DefaultCodeBuilder can emit this statement; any other builder is told it is
	/// unsupported, by keyword name.
	/// </summary>
	public void Serialize(CodeBuilder builder) {
		if (builder is DefaultCodeBuilder) {
			WriteDefault((DefaultCodeBuilder)builder);
		} else {
			builder.Unsupported(GetKeywordName());
		}
	}



	/// <summary>
	/// Emits the source element when present, then an Exec call whose arguments are a constructed
	/// MIRORELUnsetKeyWord built from the keyword name and the three templates, followed by the
	/// context.
	/// </summary>
	private void WriteDefault(DefaultCodeBuilder builder) {
		if (this.element != null) {
			builder.WriteSource(element).NewLine();
		}

		builder.Write("MIRORELUnsetKeyWord.Exec(");
		builder.WriteConstructorCall("MIRORELUnsetKeyWord", new object[] { GetKeywordName(), item, attr, ns }).Write(", ");
		builder.WriteContext().Write(")").EndStatement();
	}
}
} // namespace
namespace SqlFunctions {




/// <summary>
/// an element for a mirorel:validate function
/// </summary>
internal sealed class ValidateStatement : IDataBinding {

	internal static KeywordScope Descriptor = new KeywordScope("validate", "mirorel:validate", "api:validate", "arc:validate", new string[] { "assert" });

	protected internal ScriptNode Element;

	private string keywordName = null;

	protected internal  FormatTemplate Item = null; // item
	protected internal  FormatTemplate Attr = null; // attr
	protected internal  FormatTemplate Code = null; // code
	protected internal  FormatTemplate Description = null; // description

	/// <summary>
	/// Names are lowercased before matching, so case is ignored. Item and code must match exactly,
	/// but attr, desc and mes only as prefixes, so "attribute" or "message" are also accepted. A
	/// repeated attribute overwrites the earlier template. Construction fails unless item or attr
	/// is given.
	/// </summary>
	public ValidateStatement(ScriptNode node) {
		Element = node;
		keywordName = Descriptor.QualifiedName(node);

		IObjectHolder attributes = Element.bzh.f();

		while (attributes.IsDirty()) {

			TagAttribute attribute = (TagAttribute)attributes.GetObject();

			var name = attribute.J();
			name = name.ToLower();


			var value = attribute.y();

			if (name.Equals("item")) {
				this.Item = new FormatTemplate(value, Element);
			} else
			if ( name.StartsWith("attr") ) {
				Attr = new FormatTemplate(value, Element);
			} else
			if (name.Equals("code")) {
				Code = new FormatTemplate(value, Element);
			} else
			if ( name.StartsWith("desc") || name.StartsWith("mes") ) {
				Description = new FormatTemplate(value, Element);
			} else {
				throw new ParseFailure(GetKeywordName(), "Unknown attribute " + name + ".", Element);
			}
		}

		if (Attr == null && Item == null) {
			throw new ParseFailure(GetKeywordName(), "Attribute 'item' or 'attr' must be specified for " + GetKeywordName() + ".", Element);
		}

	}


	public void Execute2(RequestContext context) {
		context.SetDepth(Element.I);

		context.NotifyBegin(this);

		try {
			Validate(this, context);
		} catch (DetailedException exc) {
			context.ReportError(this, exc);
			throw;
		} finally {
			context.NotifyEnd(this);
		}

	}

	/// <summary>
	/// The target comes from item. An attr like "cfg.user" replaces both the item name and the
	/// target with "cfg". An attr without a dot and without item checks the request item. With only
	/// item, the check passes whenever that item exists.
	/// </summary>
	public static void Validate(ValidateStatement statement, RequestContext context) {
		bool valid = true;

		string attrName = "";
		string itemName = "";
		MirorelItem target = null;

		if (statement.Item != null) {
			itemName = statement.Item.Evaluate(context);

			target = context.TryGetItem(itemName);
		}

		if (statement.Attr != null) {
			attrName = statement.Attr.Evaluate(context);
			int dot = attrName.IndexOf('.');
			if (dot >= 0) {
				itemName = StringSlicer.g(attrName, 0, dot);
				target = context.TryGetItem(itemName);

				attrName = StringSlicer.c(attrName, dot + 1);
			} else if (statement.Item == null) {
				target = context.GetRequestItem();
			}
		}

		if (valid && target == null) {
			valid = false;
		}

		// An attribute must both exist on the target and have a non-empty value; the short circuit
		// on valid keeps target non-null here.
		if (valid && !MelmeTroUtils.IsEmpty(attrName) )
		{
			if (valid && target.CountAttr(attrName) <= 0) {
				valid = false;
			}

			if (valid) {
				valid = !MelmeTroUtils.IsEmpty( target.GetAttribute(attrName) );
			}
		}

		// The default message names the attribute, or the item when there is none. For
		// attr="cfg.user" it reads "The user setting is required." Code replaces the error code,
		// which defaults to the keyword name, and Description replaces the whole message.
		if (!valid) {
			var code = statement.GetKeywordName();
			if (statement.Code != null) {
				code = statement.Code.Evaluate(context);
			}

			var message = "The ";
			if (MelmeTroUtils.IsEmpty(attrName)) {
				message += itemName;
			} else {
				message += attrName;
			}
			message += " setting is required.";

			if (statement.Description != null) {
				message = statement.Description.Evaluate(context);
			}

			throw new ParseFailure(code, message, statement.Element);
		}
	}

	public string GetKeywordName() {
		var name = keywordName;
		return name;
	}


	public void Serialize(CodeBuilder builder) {
		if (builder is DefaultCodeBuilder) {
			this.WriteDefault((DefaultCodeBuilder)builder);
		} else {
			builder.Unsupported(GetKeywordName());
		}
	}

	
	/// <summary>
	/// Same shape as unset: the source element, then MIRORELValidateKeyWord.Exec with a constructed
	/// instance holding the keyword name and all four templates.
	/// </summary>
	private void WriteDefault(DefaultCodeBuilder builder) {
		if (this.Element != null) {
			builder.WriteSource(Element).NewLine();
		}

		builder.Write("MIRORELValidateKeyWord.Exec(");
		builder.WriteConstructorCall("MIRORELValidateKeyWord", new object[] { GetKeywordName(), Item, Attr, Code, Description }).Write(", ");
		builder.WriteContext().Write(")").EndStatement();
	}


}



} // namespace
namespace SqlFunctions {

using System;



/// <summary>
/// Runs in its own thread to execute events (like log, error, etc.)
/// outside of the main thread.
/// </summary>
internal sealed class EventProcessor {

	private GatewayClient gateway;

	private ObjectList queue = null;

	/// <summary>
	/// Set by the dispatcher under the queue lock. Once true, every worker it starts returns at
	/// once, and queued events stay unsent.
	/// </summary>
	public bool StopRequested = false;

	/// <summary>
	/// Set by the worker when it idles out, so that a publisher arriving during shutdown starts a
	/// fresh thread instead of relying on this one.
	/// </summary>
	public bool Exiting = false;


	public EventProcessor(GatewayClient client, ObjectList events) {
		this.gateway = client;
		queue = events;
	}


	public void ProcessQueue() {
		ObjectList sync;

		int idle = 0;
		// Worker exits on a stop request or after 20 consecutive empty polls; roughly 20 waits of
		// up to 100 units each. The dispatcher starts a new worker when this one is no longer
		// alive or has marked itself as exiting.
		while (!StopRequested && idle < 20) {
			QueuedEvent current = null;
			// While the gateway has no HTTP client, the worker sleeps 500 ms per pass without
			// dequeuing or counting idle polls. It therefore waits until a stop request, or until
			// an exception from the sleep ends it.
			if (gateway.GetHttpClient() == null) {
				try {
					System.Threading.Thread.Sleep(500);
				} catch (Exception) {
					break;
				}
			} else {
				// Events are taken first-in, first-out from index 0 while the shared lock is held,
				// so removal cannot interleave with Publish adding events.
				lock (sync = queue)
				{
					if (queue.GetCount() > 0)
					{
						current = (QueuedEvent)queue.GetItem(0);
						queue.RemoveAtIndex(0);
					}
					else {
						idle++;

						ThreadUtil.D(queue, 100);
						// Events that arrived during the wait reset the countdown. On the
						// twentieth empty poll, Exiting is raised before the loop condition ends
						// the thread.
						if (queue.GetCount() > 0) {
							idle = 0;
						} else if (idle >= 20) {
							Exiting = true;
						}
					}
					ThreadUtil.f(queue);
				}

				if (current == null) {
					continue;
				}
				idle = 0;
				try
				{
					// The event's Target and the constant 8 configure the request. Data, Headers
					// and Options are wrapped in RssItem only when non-null.
					var request = gateway.CreateRequest(null, null, null, current.Target, 8);
					request.CallWithTwoOutputs(current.Name, current.Data == null ? null : new RssItem(current.Data), current.Source, current.Headers == null ? null : new RssItem(current.Headers), current.Options == null ? null : new RssItem(current.Options));
				}
				catch (Exception ex)
				{
					// An error event is queued only when a default realm exists and the failing
					// event was not itself addressed to it, case-insensitively. This stops a
					// failing error event from producing further error events without end.
					if (!Utilities.IsNullOrEmpty(GatewayClient.DefaultRealm) && !((current.Name).ToLower().Equals(GatewayClient.DefaultRealm.ToLower())))
					{
						var error = new MirorelItem();
						error.SetAttribute("message", "Exception caused when trying to execute the event " + current.Name + ".\n" + ExceptionFormatter.L(ex));
						error.SetAttribute("script", current.Name);
						error.SetAttribute("type", "error");
						error.SetAttribute("timestamp", ErrorLogger.Timestamp());

						var errorEvent = new QueuedEvent(GatewayClient.DefaultRealm, error, null, null, null);
						lock (sync = queue)
						{
							queue.Add(errorEvent);
							ThreadUtil.f(queue);
						}
					}
				}
			}

		}
	}

}



} // namespace
namespace SqlFunctions {




/// <summary>
/// a queued event
/// </summary>
internal sealed class QueuedEvent {

	/// <summary>
	/// Stays null for events built with the five-argument constructor, such as error events.
	/// </summary>
	public ITypeResolver Target = null;

	public string Name = "";

	public MirorelItem Data;
	public MirorelItem Headers;
	public MirorelItem Options;

	public IRowVisitor Source;


	public QueuedEvent(string name, MirorelItem data, IRowVisitor source, MirorelItem headers, MirorelItem options) {
		this.Data = data;
		Name = name;

		this.Source = source;

		this.Headers = headers;
		this.Options = options;
	}


	public QueuedEvent(string name, MirorelItem data, IRowVisitor source, MirorelItem headers, MirorelItem options, ITypeResolver target) {
		this.Data = data;
		Name = name;

		this.Source = source;

		this.Headers = headers;
		this.Options = options;

		this.Target = target;
	}

}



} // namespace
namespace SqlFunctions {
using System;

/// <summary>
/// This class is used internally to queue events generated by the application.
/// </summary>
internal sealed class EventDispatcher {


	/// <summary>
	/// When null, publishing drops events silently.
	/// </summary>
	public GatewayClient Host = null;

	
	private EventProcessor processor = null;
	private ObjectList queue = null;

	private System.Threading.Thread worker = null;


	/// <summary>
	/// One processor is reused by every worker thread, so its StopRequested and Exiting flags carry
	/// over from one thread to the next.
	/// </summary>
	public EventDispatcher(GatewayClient client) {
		Host = client;
		queue = new ObjectList();
		processor = new EventProcessor(client, queue);
	}

	public void Stop() {
		lock (queue) {
			processor.StopRequested = true;
		}
	}


	public void Publish(string name, MirorelItem data, IRowVisitor source) {
		PublishWithMeta(name, data, source, null, null);
	}


	public void PublishWithMeta(string name, MirorelItem data, IRowVisitor source, MirorelItem headers, MirorelItem options) {
		PublishWithOptions(name, data, source, headers, options, null);
	}


	/// <summary>
	/// Null or empty names are dropped. The event is added and the worker check done under one
	/// lock, so a new thread always finds the event. Exiting is cleared first so the next call does
	/// not start a second thread.
	/// </summary>
	public void PublishWithOptions(string name, MirorelItem data, IRowVisitor source, MirorelItem headers, MirorelItem options, ITypeResolver target) {

		if (MelmeTroUtils.GetFalse()) {
			return;
		}

		try {

			if ((name != null) && (name.Length >= 1) && (Host != null)) {
				var queued = new QueuedEvent(name, data, source, headers, options, target);

				lock (queue) {
					queue.Add(queued);

					if (worker == null || !worker.IsAlive || processor.Exiting)
					{
						processor.Exiting = false;
						worker = new System.Threading.Thread(new System.Threading.ThreadStart(processor.ProcessQueue));
						worker.Start();
					}
					ThreadUtil.f(queue);
				}
			}

		} catch (Exception ex) {
			// Reports the failure by publishing to the default realm through this same method,
			// with the same guard against re-reporting that realm's own events.
			if (!Utilities.IsNullOrEmpty(GatewayClient.DefaultRealm) && !(name.ToLower().Equals(GatewayClient.DefaultRealm.ToLower())))
			{
				var error = new MirorelItem();
				error.SetAttribute("message", "Exception caused when trying to execute the event " + name + ".\n" + ExceptionFormatter.L(ex));
				error.SetAttribute("script", name);
				error.SetAttribute("type", "error");
				error.SetAttribute("timestamp", ErrorLogger.Timestamp());
				
				Publish(GatewayClient.DefaultRealm, error, source);
			}
		}
	}

}
 

} // namespace
