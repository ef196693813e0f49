/*
 * Loads a script named by a URL and runs it as a nested request whose rows flow back to the
 * caller. The constructor picks a loader from the URL scheme and the script name, and keeps the
 * query pairs as inputs. Replay runs the loader in a fresh child context that shares the caller's
 * settings and named shared items. HandleChange copies each row into the caller's header item,
 * forwards it to the caller's listener, and gathers rows that Replay then uses to invalidate the
 * script's cache.
 */
using System;

namespace SqlFunctions
{					
	internal class ResourceOperation : IColumnMapper, IEventListener
	{
		protected internal IMetaProvider loader;
		private string scriptName							= null;
		private IEventListener listener						= null;
		private RequestContext callerContext				= null;
		private MirorelItem requestItem							= null;
		private MirorelItem outputItem							= null;
		private MirorelItem headerItem							= null;
		private bool hasOutput								= false;
		private string path									= "";
		protected internal ObjectList rows					= new ObjectList();
		protected internal MirorelItem inputs					= new MirorelItem();
		public ResourceOperation(RequestContext context, string url, string basePath)
		{
			bool isResource = false;
			bool isJar = false;
			bool isCompiled = false;
			bool isDatabase = false;
			bool isTemplate = false;
			
			if (url.StartsWith("resource://"))
			{
					this.path		= StringSlicer.SliceFrom(url, "resource://".Length);
					isResource		= true;
			}
			else if (url.StartsWith("jar://"))
			{
					this.path		= StringSlicer.SliceFrom(url, "jar://".Length);
					isJar			= true;
			}
			else if (url.StartsWith("compiled://"))
			{
					this.path		= StringSlicer.SliceFrom(url, "compiled://".Length);
					isCompiled		= true;
			}
			else if (url.StartsWith("database://"))
			{
					this.path		= StringSlicer.SliceFrom(url, "database://".Length);
					isDatabase		= true;
			}
			else if (url.StartsWith("template://"))
			{
					this.path		= StringSlicer.SliceFrom(url, "template://".Length);
					isTemplate		= true;
			}
			else
			{
					this.path		= url;
			}
			
			this.scriptName		= MelmeTroUtils.ParseQueryInto(this.path, this.inputs);
			if (!isTemplate && this.scriptName != null && this.scriptName.EndsWith(".xlsx")){isTemplate = true;}
			
			if (isCompiled)
			{
					// Compiled scripts get a ScriptIncluder, which loads lazily in EnsureLoaded.
					// Every other loader parses here in the constructor.
					this.loader	= new ScriptIncluder(this.scriptName, basePath);
			}
			else if (isDatabase)
			{
					this.loader		= new ScriptParser((string)null);
					((ScriptParser)this.loader).ParseScript(null, this.scriptName, MelmeTroUtils.RunDatabaseScript(context, this.scriptName), null, null);
			}
			else if (isTemplate)
			{
					this.loader		= new RichTemplate(this.scriptName, basePath);
					((RichTemplate)this.loader).Release();
			}
			else if (isResource)
			{
					this.loader		= new ScriptParser((string)null);
					((ScriptParser)this.loader).ParseScript(null, this.scriptName, MelmeTroUtils.ResolveResource(this.scriptName), null, null);
			}
			else
			{
					// For a plain name, text that the context resolves for that name comes first.
					// An existing file of that name comes next, then a compiled class found by
					// FindType. If none of these exist, the name is still parsed as a file.
					string text = context.ResolveValue(this.scriptName);
					if (text != null)
					{
							string directory 	= new FileHandle(this.scriptName).GetDirectoryName();
							this.loader		= new ScriptParser((string)null);
							((ScriptParser)this.loader).ParseScript(directory, this.scriptName, text, null, null);
					}
					else if (new FileHandle(this.scriptName).IsPresent())
					{
							this.loader			= MelmeTroUtils.IsEmpty(basePath) ? new ScriptParser(this.scriptName) : new ScriptParser(this.scriptName, basePath);
							((ScriptParser)this.loader).Parse();
					}
					else
					{
							string normalized 		= MelmeTroUtils.NormalizePath(this.scriptName);
							if (context.GetHandler().FindType(CodeBuilder.ToClassPath(normalized) + "." + CodeBuilder.GetClassName(normalized), 5) != null)
							{
									this.loader			= new ScriptIncluder(normalized, basePath);
							}
							else
							{
									this.loader			= MelmeTroUtils.IsEmpty(basePath) ? new ScriptParser(this.scriptName) : new ScriptParser(this.scriptName, basePath);
									((ScriptParser)this.loader).Parse();
							}
					}
			}
		}
		public ResourceOperation(RequestContext context, string url) : this(context, url, null)
		{
			
		}
		public void Register(string suffix)
		{
			// The constructor's inputs are replaced: the path, which still holds its query, is
			// parsed again with the suffix appended.
			this.inputs				= new MirorelItem();
			MelmeTroUtils.ParseQueryInto(this.path + suffix, this.inputs);
		}
		public virtual void Replay(RequestContext context, bool keepOutput)
		{
			this.EnsureLoaded(context);
			
			StreamWrapper output		= null;
			StreamWrapper input			= null;
			this.headerItem				= context.GetHeaderItem();
			this.requestItem			= context.GetRequestItem();
			this.listener				= context.GetCallback();
			this.outputItem				= context.GetOutputItem();
			this.callerContext			= context;
			this.callerContext.Settings.Scripts.Push(this.loader.GetMeta());
			
			// With keepOutput, the child writes to the caller's output stream and reads its input
			// source. Both are handed back to the caller in finally, even when the run fails.
			if (keepOutput)
			{
					output				= context.OutputStream;
					input				= context.GetInputSource();
			}
			
			RequestContext child		= this.callerContext.CloneFresh(this, output, input);
			child.Settings				= this.callerContext.Settings;
			
			// Each shared item name is copied into the child only when the caller holds a non-null
			// value for it.
			for (int index = 0; index < child.Settings.SharedItemNames.GetCount(); index++)
			{
					string		name		= (string)this.callerContext.Settings.SharedItemNames.GetItem(index);
					if (this.callerContext.items.GetValue(name) != null){child.items.ReplaceValue(name, this.callerContext.items.GetValue(name));}
			}
			
			MirorelItem inputItem			= child.GetOrAddItem("_input");
			// The child's "_input" item gets the URL inputs first, then the caller's request item.
			inputItem.AddChild(this.inputs);
			inputItem.AddChild(this.requestItem);
			child.ApplyFormatDirectives();
			child.Credentials			= context.Credentials;
			this.rows					= new ObjectList();
			
			try
			{
					this.loader.Attach(child);
					if (this.rows != null && this.rows.GetCount() > 0){this.loader.GetMeta().GetCache().Invalidate(context, this.rows);}
			}
			finally
			{
					// The caller's output item is popped only once a row has reached HandleChange.
					if (this.hasOutput){this.callerContext.PopOutputItem();}
					
					this.callerContext.Settings.Scripts.Pop();
					if (keepOutput)
					{
						context.OutputStream	= child.OutputStream;
						context.SetSource(child.GetInputSource());
					}
			}
		}
		public virtual void HandleChange(RequestContext context, MirorelItem item)
		{
			// The header item is cleared both before and after the listener call, so the listener
			// sees only the current row's attributes.
			this.headerItem.ClearAttr(null);
			this.headerItem.CopyFrom(item, false);
			
			MirorelItem current	= context.PeekItem();
			MirorelItem output	= context.GetOutputItem();
			
			if (current != output){current.AddChild(output);}
			
			this.callerContext.SetMeta(current);
			this.hasOutput	= true;
			
			this.listener.HandleChange(this.callerContext, this.headerItem);
			this.headerItem.ClearAttr(null);
			
			if (this.loader.GetMeta() != null && this.loader.GetMeta().GetCache() != null)
			{
					CacheTag cache	= this.loader.GetMeta().GetCache();
					
					// Rows are gathered only while the cache is not complete and ShouldCache is
					// true. The first entry is a copy of the output item captured in Replay.
					if (!(cache.IsComplete() || !cache.ShouldCache))
					{
							if (this.rows.GetCount() == 0){this.rows.Add(MirorelItem.Duplicate(this.outputItem, false));}
							
							this.rows.Add(MirorelItem.Duplicate(item, false));
					}
			}
		}
		public EntityDefinition Lookup(RequestContext context)
		{
			this.EnsureLoaded(context);
			EntityDefinition result	= this.loader.GetMeta().GetInfo();
			return result;
		}
		private void EnsureLoaded(RequestContext context)
		{
			// Only a ScriptIncluder needs loading here. Lookup and Replay call this before they
			// use the meta.
			if (this.loader is ScriptIncluder)
			{
					ScriptIncluder includer	= (ScriptIncluder)this.loader;
					
					if (!includer.IsLoaded()){includer.Load(context);}
			}
		}
	}
}
