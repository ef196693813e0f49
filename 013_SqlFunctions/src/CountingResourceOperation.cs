/*
 * Runs a loaded script inside the caller's own request context, not a cloned one, and acts as that
 * context's event listener while it runs. Replay pushes the script's meta and adds the query
 * inputs to the "_input" item. It then installs itself as the callback and attaches the loader.
 * HandleChange passes each row on to the listener it replaced and gathers rows for the script's
 * cache, which Replay invalidates afterwards.
 */
using System;

namespace SqlFunctions
{
	internal sealed class CountingResourceOperation : ResourceOperation
	{
		private int rowCount								= 0;
		private IEventListener callback						= null;
		public CountingResourceOperation(RequestContext context, string url, string basePath) : base(context, url, basePath)
		{
		}
		public CountingResourceOperation(RequestContext context, string url) : base(context, url)
		{
		}
		public override void Replay(RequestContext context, bool keepOutput)
		{
			context.Settings.Scripts.Push(this.loader.GetMeta());
			MirorelItem input	= context.GetOrAddItem("_input");
			input.AddChild(base.inputs);
			this.rows	= new ObjectList();
			
			try
			{
					// The previous callback is kept so that HandleChange can forward rows to it.
					// The finally block pops the callback and the pushed meta even when attaching
					// throws.
					this.callback		= context.GetCallback();
					context.SetCallback(this);
					bool isInfo			= context.GetRequestItem() != null && context.GetRequestItem().GetAttribute("@info") != null;
					if (isInfo){context.Settings.Action = "info";}
					
					this.loader.Attach(context);
					if (this.rows != null && this.rows.GetCount() > 0){this.loader.GetMeta().GetCache().Invalidate(context, this.rows);}
			}
			finally
			{
					context.PopCallback();
					context.Settings.Scripts.Pop();
			}
		}
		public override void HandleChange(RequestContext context, MirorelItem item)
		{
			this.rowCount++;
			if (this.callback != null){this.callback.HandleChange(context, item);}
			
			if (this.loader.GetMeta() != null && this.loader.GetMeta().GetCache() != null)
			{
					CacheTag cache	= this.loader.GetMeta().GetCache();
					// Rows are gathered only while the cache is not complete and ShouldCache is
					// true. The first entry is a copy of the context's output item, and one copy
					// of each row follows it.
					if (!(cache.IsComplete() || !cache.ShouldCache))
					{
							if (this.rows.GetCount() == 0){this.rows.Add(MirorelItem.Duplicate(context.GetOutputItem(), false));}
							
							this.rows.Add(MirorelItem.Duplicate(item, false));
					}
			}
		}
	}
}
