using System;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Security.Principal;
using SqlFunctions;

namespace SqlFunctions
{
	/// <summary>
	/// This object represents the context in which transforms are happening. The context object
	/// stores metadata and holds data that is being passed from one command being executed to another.
	/// This object also makes it possible for one transform to run--transforming an entire set of commands
	/// and cause another command set to be transformed without that new command set "knowing" about the
	/// first transform context.
	/// </summary>
	internal sealed class RequestContext
	{
		private ObjectStack _callback;
		private ObjectStack _input;
		internal PropertyMap items;
		internal Library ___engineSettings;
		private ObjectStack _output;
		private ObjectStack _rr;
		internal ServiceRegistry __factoryFactory;
		internal ObjectStack _binaryFormatter;
		private GatewayClient gateway = null;
		internal PropertyMap _values = new PropertyMap();
		internal IEventRouter ___dataBag = null;
		internal string ___escapeEncodingEntitiesWithHTMLTags = "\n";
		public FeatureFlags Flags = new FeatureFlags();
		internal PropertyMap ___nodesXDBC = new PropertyMap();
		internal int _depth = 0;
		internal bool _marked = false;
		internal bool _skipped = false;
		public StreamWrapper Stream = null;
		public ErrorLogger Logger = null;
		internal string _label = "";
		internal StreamWrapper _source = null;
		internal EventDispatcher nestedResult = null;
		internal PropertyMap _extra = new PropertyMap();
		private PropertyMap __objects = new PropertyMap();
		private ITypeResolver __htmlForm = null;
		private int engineRunMode = 8;

		/// <summary>
		/// Creates a new context.  
		/// </summary>
		public RequestContext(GatewayClient engine, IEventListener callback, StreamWrapper httpRequestInputStream, StreamWrapper httpResponseOutputStream, ITypeResolver htmlForm, int engineRunMode)
		{
			this.gateway = engine;
			__htmlForm = htmlForm;
			this.engineRunMode = engineRunMode;
			Logger = engine.GetChannel();
			___engineSettings = engine.GetHttpClient();
			nestedResult = engine.GetEventSink();

			__factoryFactory = new ServiceRegistry();
			SetSource(httpResponseOutputStream);
			Stream = httpRequestInputStream;

			this.items = new PropertyMap();
			_input = new ObjectStack();
			_rr = new ObjectStack();
			_output = new ObjectStack();
			_callback = new ObjectStack();
			_binaryFormatter = new ObjectStack();
			_binaryFormatter.Push(null);

			// Create the items for the transform.
			MirorelItem inputItem = GetOrAddItem("_input");
			GetItems().ReplaceValue("_input", inputItem);

			MirorelItem metaItem = GetOrAddItem("_meta");

			MirorelItem outputItem = GetOrAddItem("_output");
			outputItem.AddChild(inputItem);

			GetItems().ReplaceValue("_output", outputItem);
			SetInput(outputItem);
			SetOutput(outputItem);
			SetMeta(metaItem);
			_callback.Push(callback);

			// Create the reference to the "_" variable in the transform.

			MirorelItem _item = new ForwardingRequestParameters(this);
			GetItems().ReplaceValue("_", _item);
			
			if(!HasMode(8))
			{
				IDocumentModel tmp = NullProviderFactory.Create();
				if(tmp == null)
				{
					_binaryFormatter.Push(engine.GetConfigText());
				}
				else
				{
					___escapeEncodingEntitiesWithHTMLTags = "<br/>";

					HttpHeadersItem _headers = new HttpHeadersItem(this);
					GetItems().ReplaceValue("_httpheaders", _headers);

					RequestProvider _request = new RequestProvider();
					GetItems().ReplaceValue("_request", _request);

					ResponseProvider _response = new ResponseProvider(this);
					GetItems().ReplaceValue("_response", _response);

					CookiesItem _cookies = new CookiesItem(this);
					GetItems().ReplaceValue("_cookies", _cookies);

					if(tmp.GetMap() != null)
					{
						SessionProvider _session = new SessionProvider();
						GetItems().ReplaceValue("_session", _session);
					}

					_binaryFormatter.Push(tmp.MapPath("~"));
				}
			}

			LogProvider _session2 = new LogProvider(this);
			GetItems().ReplaceValue(LogProvider.ProviderName, _session2);

			AboutItem _about = new AboutItem(this);
			GetItems().ReplaceValue("_about", _about);

			ContextProvider _context = new ContextProvider(this);
			GetItems().ReplaceValue("_context", _context);

			ProfileProvider _environment = new ProfileProvider(this);
			GetItems().ReplaceValue(ProfileProvider.ProviderName, _environment);

			ScriptProvider _engine = new ScriptProvider(this);
			GetItems().ReplaceValue("_mirorel", _engine);

			if(HasMode(7))
			{
				SettingsItem _config = new SettingsItem(this);
				GetItems().ReplaceValue("_settings", _config);
			}

			this.InitResolver();
		}

		/// <summary>
		/// Registers the request settings under their URL.
		/// </summary>
		public void AddItem(RequestSettings ic)
		{
			___nodesXDBC.ReplaceValue(MelmeTroUtils.StripQuery(ic.Url), ic);
		}

		/// <summary>
		/// Removes the registered request settings.
		/// </summary>
		public void RemoveItem(RequestSettings ic)
		{
			if(___nodesXDBC.GetValue(MelmeTroUtils.StripQuery(ic.Url)) != null)
			{
				___nodesXDBC.Remove(MelmeTroUtils.StripQuery(ic.Url));
			}
		}

		/// <summary>
		/// Tells whether the engine runs in the given mode.
		/// </summary>
		public bool HasMode(int code)
		{
			bool returnThis = engineRunMode == code;
			return returnThis;
		}

		/// <summary>
		/// Post the result set to the specified {callback, data, meta}.
		/// </summary>
		/// <param name="newDataItemName">The new data item's name.</param>
		/// <param name="data">The data to post.</param>
		/// <param name="callback">The Response object instance.</param>
		/// <param name="meta">The output item for the post.</param>
		/// <param name="treatAs">The meta item for the post.</param>
		/// 
		public void BindNamed(string newDataItemName, MirorelItem data, IEventListener callback, MirorelItem meta, MirorelItem treatAs)
		{
			IColumnMapper rsRenderer = MelmeTroUtils.ResolveUrlResource(this, (string)_binaryFormatter.Peek(), newDataItemName);
			this.Bind(rsRenderer, data, callback, meta, treatAs, newDataItemName);
		}

		public void BindPath(IQueryBuilder ResultSet, MirorelItem data, IEventListener callback, MirorelItem meta, MirorelItem treatAs)
		{
			IColumnMapper rsRenderer = new ExecutableOperation(ResultSet);
			this.Bind(rsRenderer, data, callback, meta, treatAs, MelmeTroUtils.GetTypeName(ResultSet));
		}

		private void Bind(IColumnMapper rsRenderer, MirorelItem data, IEventListener callback, MirorelItem meta, MirorelItem treatAs, string newDataItemName)
		{
			try
			{
				if(data != null)
				{
					this.SetInput(data);
				}
				if(meta != null)
				{
					this.SetOutput(meta);
				}
				if(treatAs != null)
				{
					this.SetMeta(treatAs);
				}
				if(callback != null)
				{
					this.SetCallback(callback);
				}
				if(this.Flags.TableName == null)
				{
					this.Flags.TableName = newDataItemName;
				}
				rsRenderer.Replay(this, true);
			}
			finally
			{
				if(data != null)
				{
					this.PopRequestItem();
				}
				if(meta != null)
				{
					this.PopHeaderItem();
				}
				if(treatAs != null)
				{
					this.PopOutputItem();
				}
				if(callback != null)
				{
					this.PopCallback();
				}
			}
		}

		public void Register(string strRowRenderer, MirorelItem Input, IRowVisitor CallbackToUse, MirorelItem Meta, MirorelItem Output)
		{
			nestedResult.PublishWithOptions(strRowRenderer, Input, CallbackToUse, Meta, Output, __htmlForm);
		}

		/// <summary>
		/// Create a new Item.
		/// </summary>
		/// <returns>The new Item.</returns>
		public MirorelItem CreateItem()
		{
			MirorelItem o = new MirorelItem();
			return o;
		}

		public ObjectList Execute(FeedCache ParseData, MirorelItem data, MirorelItem treatAs, MirorelItem postFilter)
		{
			ObjectList returnThis = new ObjectList();
			ParseData.mode = FeedCache.ModeNormal;
			try
			{
				if(data != null)
				{
					ParseData.suppressOutput = true;
					this.SetInput(data);
				}
				else
				{
					ParseData.suppressOutput = false;
				}
				if(treatAs == null)
				{
					ParseData.ExecuteAll(this);
				}
				else
				{
					ParseData.Execute(this, treatAs);
				}
				ObjectList tablenames = ParseData.GetItems();
				if(tablenames != null && tablenames.GetCount() > 1)
				{
					if(treatAs == null && postFilter != null)
					{
						postFilter.CopyFrom((MirorelItem)tablenames.GetItem(0), true);
					}

					for(int c = 1; c < tablenames.GetCount(); c++)
					{
						returnThis.Add(tablenames.GetAt(c));
					}
				}
			}
			finally
			{
				if(data != null)
				{
					this.PopRequestItem();
				}
			}
			return returnThis;
		}

		private void InitResolver()
		{
			IResolver _int = new SingleLibraryResolver(___engineSettings, __htmlForm);
			IResolver _intTools = new ImportResolver(_int, ___engineSettings);
			Flags.Resolver = _intTools;
		}

		public string ResolveValue(string paramName)
		{
			string returnThis = null;

			if(__htmlForm != null)
			{
				object theValue = __htmlForm.GetValue(paramName);
				if(theValue is byte[])
				{
					returnThis = Utilities.ToUtf8StringOrNull((byte[])theValue);
				}
				else if(theValue is StreamWrapper)
				{
					returnThis = Utilities.ToUtf8StringOrNull(Utilities.ReadStreamToBytes((StreamWrapper)theValue));
				}
				else if(theValue is System.IO.Stream)
				{
					returnThis = Utilities.ToUtf8StringOrNull(Utilities.ReadStreamToBytes(new StreamWrapper((System.IO.Stream)theValue)));
				}
				else if(theValue != null)
				{
					returnThis = theValue.ToString();
				}
			}

			return returnThis;
		}

		/// <summary>
		/// Removes an item from the transform context.
		/// </summary>
		/// <param name="key">The item to remove.</param>
		/// 
		public void RemoveRootItem(string key)
		{
			try
			{
				string realKey = MelmeTroUtils.ToItemName(key);
				if(realKey[0] == '_')
				{
					return; // Can't delete the back door.
				}

				MirorelItem removeMe = (MirorelItem)this.GetItems().GetValue((object)realKey); 
				if(removeMe != null)
				{
					GetItems().Remove(realKey);

					removeMe.Name = "";
				}
			}
			catch(DetailedException rsie) {}
		}

		public void NotifyBegin(IDataBinding cmd)
		{
			if(___dataBag != null)
			{
				___dataBag.Attach(this, cmd);
			}
		}
	
		public void NotifyEnd(IDataBinding cmd)
		{
			if(___dataBag != null)
			{
				___dataBag.Detach(this, cmd);
			}
		}

		public void ReportError(IDataBinding cmd, DetailedException ex)
		{
			if(___dataBag != null)
			{
				___dataBag.Route(this, cmd, ex);
			}
		}

		/// <summary>
		/// Returns the item at position 0 of the output stack.
		/// </summary>
		/// 
		public MirorelItem PeekItem()
		{
			MirorelItem returnThis = (MirorelItem)_output.PeekAt(0);
			return returnThis;
		}

		public PropertyMap GetItems()
		{
			return items;
		}

		/// <summary>
		/// Returns the display formatter with the given name.
		/// </summary>
		/// <param name="service">The service to return.</param>
		/// <returns>The service requested.</returns>
		/// 
		public IDisplayFormatter FindProvider(string service)
		{
			IDisplayFormatter returnThis = __factoryFactory.GetDisplayFormatter(service, this);
			return returnThis;
		}

		/// <summary>
		/// Returns a scriptframework interface with the given name.
		/// </summary>
		/// <param name="service">The service to return.</param>
		/// <returns>The service requested.</returns>
		/// 
		public IAttributeFormatter FindHandler(string service)
		{
			IAttributeFormatter returnThis = __factoryFactory.GetAttributeFormatter(service, this);
			return returnThis;
		}

		/// <summary>
		/// Invokes the named function of the named function factory.
		/// </summary>
		/// <param name="factoryName">The function factory.</param>
		/// <param name="functionName">The function to invoke.</param>
		/// <param name="args">The function arguments.</param>
		/// <returns>The result of the function.</returns>
		/// 
		public object InvokeFunction(string factoryName, string functionName, string[] args)
		{
			object rv = null;
			try
			{
				MethodInfo method = __factoryFactory.FindMethod(factoryName, functionName, args, this);

				ParameterInfo[] mPar = method.GetParameters();

				object[] nArgs = new object[mPar.Length];
				int i = 0;

				if(mPar.Length >= 1 && mPar[0].ParameterType == typeof(ISchemaEditor))
				{
					nArgs[0] = new OperationCall(this);
					i=1;
				}

				SystemUtil.CopyArray(args, 0, nArgs, i, args.Length);
				rv = method.Invoke(null, nArgs);
			}
			catch(System.Exception rsie)
			{
				string error = "Execute '"+factoryName+"."+functionName+"' function failed: "+ExceptionFormatter.Format(rsie);
				
				if(rsie.InnerException != null)
				{
					error = error + " "+ExceptionFormatter.Format(rsie.InnerException);
				}

				throw new DetailedException("mirorel:invoke_function", error);
			}
			return rv;
		}

		/// <summary>
		/// Returns the item with the given name. If no item by the name
		/// specified is found, null is returned.
		/// </summary>
		/// <param name="name">The item name.</param>
		/// <returns>The Item with that name.</returns>
		/// 
		public MirorelItem GetItem(string name)
		{
			MirorelItem ex = TryGetItem(name); 
			return ex;
		}

		/// <summary>
		/// Creates a new Item with the given name. If FeatureFlags.IsSet(0) is true,
		/// names starting with an underscore are reserved for internal items and
		/// an exception is thrown for them.
		/// </summary>
		/// <returns>The new Item. If the new item already exists, that item
		/// will be returned.</returns>
		/// 
		public MirorelItem GetOrCreateItem(string name)
		{
			string realKey = MelmeTroUtils.ToItemName(name);
			MirorelItem returnThis = (MirorelItem)GetItems().GetValue((object)realKey); 
			if(returnThis == null)
			{
				if(FeatureFlags.IsSet(0) && realKey[0]=='_')
				{
					throw new DetailedException("mirorel:create_item", "Item names starting with the character '_' are reserved for internal items." +
						"Such items cannot be created.  Item name \"" + realKey + "\".");
				}
				returnThis = new MirorelItem();
				GetItems().ReplaceValue(realKey, returnThis);
				returnThis.Name = realKey;
			}
			return returnThis;
		}

		/// <summary>
		/// Creates a new Item with the given name.
		/// </summary>
		/// <returns>The new Item. If the new item already exists, that item
		/// will be returned.</returns>
		/// 
		public MirorelItem GetOrAddItem(string name)
		{
			MirorelItem returnThis = (MirorelItem)GetItems().GetValue((object)name); 
			if(returnThis == null)
			{
				returnThis = new MirorelItem();
				GetItems().ReplaceValue(name, returnThis);
				returnThis.Name = name;
			}
			return returnThis;
		}

		/// <summary>
		/// Returns the function factory with the given name.
		/// </summary>
		/// <param name="factoryName">The specified function factory.</param>
		/// <returns>The function factory with the given name.</returns>
		/// 
		public IFormatter2 FindConverter(string factoryName)
		{
			IFormatter2 returnThis = __factoryFactory.GetFormatter(factoryName, this);
			return returnThis;
		}

		/// <summary>
		/// Returns the item with the given name, or null if the name is not valid.
		/// </summary>
		/// <param name="itemname">The item name.</param>
		/// <returns>The Item with that name.</returns>
		/// 
		public MirorelItem TryGetItem(string itemname)
		{
			try
			{
				string realKey = MelmeTroUtils.ToItemName(itemname);
				return (MirorelItem)GetItems().GetValue((object)realKey);
			}
			catch(DetailedException rsie)
			{
				return null;
			}
		}

		/// <summary>
		/// Returns the item with the given name, using the name as it is.
		/// </summary>
		/// <param name="name">The item name.</param>
		/// <returns>The Item with that name.</returns>
		/// 
		public MirorelItem FindItem(string name)
		{
			MirorelItem returnThis = (MirorelItem)GetItems().GetValue((object)name);
			return returnThis;
		}

		public IResolver GetHandler()
		{
			IResolver returnThis = Flags.Resolver;
			return returnThis;
		}

		/// <summary>
		/// Return a renderer object.
		/// </summary>
		/// <param name="name">The type of parser.</param>
		/// <returns>The target renderer.</returns>
		/// 
		public IQueryBuilder FindDocument(string name)
		{
			IQueryBuilder returnThis = __factoryFactory.GetQueryBuilder(name, this);
			return returnThis;
		}

		/// <summary>
		/// Returns the meta provider with the given name.
		/// </summary>
		/// <param name="name">The provider to return.</param>
		/// <returns>The target provider.</returns>
		/// 
		public IMetaProvider FindSerializer(string name)
		{
			IMetaProvider renderer = __factoryFactory.GetMetaProvider(name, this);
			return renderer;
		}

		public StreamWrapper GetSource()
		{
			StreamWrapper returnThis = this.GetInputSource();
			return returnThis;
		}

		public string NextFreeName(string desiredName)
		{
			if(desiredName == null || desiredName.Equals(""))
			{
				desiredName = "_default";
			}
			int e = 1; // will inc
			string suggestion;
			lock(this)
			{
				do 
				{
					suggestion = desiredName+(e++);
				}
				while(this.FindItem(suggestion) != null);
			}
			return suggestion;
		}

		/// <summary>
		/// Creates a new context that shares the objects of this context.
		/// </summary>
		/// <param name="callback">The callback of the new context.</param>
		/// <param name="httpRequestInputStream">The stream of the new context.</param>
		/// <param name="httpResponseOutputStream">The source stream of the new context.</param>
		/// <param name="data">Data copied into the output item of the new context.</param>
		/// <returns>The new context.</returns>
		/// 
		public RequestContext CloneWithCallback(IEventListener callback, StreamWrapper httpRequestInputStream, StreamWrapper httpResponseOutputStream, MirorelItem data)
		{
			if(callback == null)
			{
				throw new DetailedException("newCleanContext", "Callback can't be null.");
			}
			RequestContext newContext = new RequestContext(this.gateway, callback, httpRequestInputStream, httpResponseOutputStream, __htmlForm, engineRunMode);

			if(data != null)
			{
				newContext.GetOutputItem().CopyFrom(data, true);
			}
			
			IObjectHolder en = __objects.GetKeys();
			while(en.IsDirty())
			{
				object key = en.GetObject();
				newContext.__objects.ReplaceValue(key, __objects.GetValue(key));
			}
			newContext.___dataBag = ___dataBag;
			return newContext;
		}

		/// <summary>
		/// Creates a new context that shares the meta item and objects of this context.
		/// </summary>
		/// <param name="callback">The callback of the new context.</param>
		/// <param name="inputStream">The stream of the new context.</param>
		/// <param name="outputStream">The source stream of the new context.</param>
		/// <returns>The new context.</returns>
		/// 
		public RequestContext CloneFresh(IEventListener callback, StreamWrapper inputStream, StreamWrapper outputStream)
		{
			if(callback == null)
			{
				throw new DetailedException("newCleanContext", "Callback can't be null.");
			}
			RequestContext newContext = new RequestContext(this.gateway, callback, inputStream, outputStream, __htmlForm, engineRunMode);

			MirorelItem tmpMeta = GetOutputItem();
			newContext.items.ReplaceValue("_meta", tmpMeta);
			newContext.PopOutputItem();
			newContext.SetMeta(tmpMeta);

			newContext.___nodesXDBC = ___nodesXDBC;

			IObjectHolder en = __objects.GetKeys();
			while(en.IsDirty())
			{
				object key = en.GetObject();
				newContext.__objects.ReplaceValue(key, __objects.GetValue(key));
			}
			newContext.___dataBag = ___dataBag;
			return newContext;
		}

		/// <summary>
		/// Creates the file, language or log service object.
		/// </summary>
		public object CreateService(string objectName)
		{
			if(objectName == null)
			{
				return null;
			}
			else if(objectName.Equals("file.service"))
			{
				return new FileStreamOpener(this); 
			}
			else if(objectName.Equals("language.service"))
			{
				return new LanguageService(this); 
			}
			else if(objectName.Equals("log.service"))
			{
				return new LogService(this); 
			}
			else
			{
				return null;
			}
		}

		public IEventListener GetCallback()
		{
			IEventListener returnThis = (IEventListener)_callback.Peek();
			return returnThis;
		}

		public MirorelItem GetRequestItem()
		{
			MirorelItem returnThis = (MirorelItem)_input.Peek();
			return returnThis;
		}

		public MirorelItem GetOutputItem()
		{
			MirorelItem returnThis = (MirorelItem)_output.Peek();
			return returnThis;
		}

		public MirorelItem GetHeaderItem()
		{
			MirorelItem returnThis = (MirorelItem)_rr.Peek();
			return returnThis;
		}

		public IEventListener PopCallback()
		{
			IEventListener returnThis;
			try { returnThis = (IEventListener)_callback.Pop(); }
			catch(Exception castExc) { returnThis = null; }
			return returnThis;
		}

		public MirorelItem PopRequestItem()
		{
			MirorelItem returnThis;
			try { returnThis = (MirorelItem)_input.Pop(); }
			catch(Exception castExc) { returnThis = null; }
			return returnThis;
		}

		public MirorelItem PopOutputItem()
		{
			MirorelItem returnThis;
			try { returnThis = (MirorelItem)_output.Pop(); }
			catch(Exception castExc) { returnThis = null; }
			return returnThis;
		}

		public MirorelItem PopHeaderItem()
		{
			MirorelItem returnThis;
			try { returnThis = (MirorelItem)_rr.Pop(); }
			catch(Exception castExc) { returnThis = null; }
			return returnThis;
		}

		public void ApplyFormatDirectives()
		{
			MirorelItem inputItem = GetOrAddItem("_input");
			MirorelItem metaItem = GetOutputItem();

			ObjectList paramNames = inputItem.ResolveValues("*");
			bool formatGiven = false;
			for(int i=0; i<paramNames.GetCount(); i++)
			{
				string paramName = (string)paramNames.GetAt(i);
				string Value = (string)inputItem.FindValues(paramName, true).GetAt(0);

				if(paramName.StartsWith("@"))
				{
					if(paramName.Equals("@format"))
					{
						formatGiven = true;
						paramName = "@"+Value;
					}

					if(paramName.Equals("@html"))
					{
						Flags.Format = "html";
					}
					else if(paramName.Equals("@html-x"))
					{
						Flags.Format = "html";
						MelmeTroUtils.AppendHeaderLine("ex_non_rss", Flags);
					}
					else if(paramName.Equals("@info"))
					{
						Flags.Mode = "info";
					}
					else if(paramName.Equals("@info-j"))
					{
						Flags.Format = "info-j";
						Flags.Mode = "info";
					}
					else if(paramName.Equals("@x-http-method"))
					{
						string mm = metaItem.TryGetAttr("", false);
						if(mm == null || StringSlicer.EqualsIgnoreCase(mm, "post") || StringSlicer.EqualsIgnoreCase(mm, "get"))
						{
							metaItem.SetAttribute("data:httpmethod", Value.ToLower());
						}
					}
					else if(paramName.Equals("@odata"))
					{
						Flags.Format = "odata";
					}
					else if(paramName.Equals("@odataj"))
					{
						Flags.Format = "odata_json";
					}
					else if(paramName.Equals("@infoxml"))
					{
						Flags.Format = "infoxml";
						Flags.Mode = "info";
					}
					else if(paramName.Equals("@json"))
					{
						Flags.Format = "json";
					}
					else if(paramName.Equals("@json-x"))
					{
						Flags.Format = "json";
						MelmeTroUtils.AppendHeaderLine("ex_non_rss", Flags);
					}
					else if(paramName.Equals("@jsonp") || paramName.Equals("@callback"))
					{
						Flags.Format = "jsonp";
						if(MelmeTroUtils.IsEmpty(Value))
						{
							ObjectList _o = inputItem.FindValues("callback", true);
							if(_o != null)
							{
								Value = (string)_o.GetAt(0);
							}
						}
						if(MelmeTroUtils.IsEmpty(Value))
						{
							ObjectList _o = inputItem.FindValues("jsonp", true);
							if(_o != null)
							{
								Value = (string)_o.GetAt(0);
							}
						}
						if(MelmeTroUtils.IsEmpty(Value))
						{
							Value = "jsonpResponse";
						}

						Flags.JsonpCallback = Value;
					}
					else if(paramName.Equals("@rss"))
					{
						Flags.Format = "rss";
					}
					else if(paramName.Equals("@csv"))
					{
						Flags.Format = "csv";
					}
					else if(paramName.Equals("@console"))
					{
						Flags.Format = "console";
					}
					else if(paramName.Equals("@csv-x"))
					{
						Flags.Format = "csv";
						MelmeTroUtils.AppendHeaderLine("ex_non_rss", Flags);
					}
					else if(paramName.Equals("@tsv"))
					{
						Flags.Format = "tsv";
					}
					else if(paramName.Equals("@tsv-x"))
					{
						Flags.Format = "tsv";
						MelmeTroUtils.AppendHeaderLine("ex_non_rss", Flags);
					}
					else if(paramName.Equals("@ctable"))
					{
						Flags.CTable = true;
					}
					else if(paramName.Equals("@infocon"))
					{
						Flags.Mode = "info";
						Flags.Format = "infocon";
					}
					else if(paramName.Equals("@igoogle"))
					{
						if(Value.Equals("info"))
						{
							Flags.Mode = "info";
							Flags.Format = "googlegadgetinfo";
						}
						else
						{
							Flags.GoogleGadget = true;
						}
					}
					else if(paramName.Equals("@xls"))
					{
						Flags.Format = "iqy";
						Flags.Mode = "info";
					}
					else if(paramName.Equals("@xls-x"))
					{
						Flags.Format = "iqy";
						Flags.Mode = "info";
						MelmeTroUtils.AppendHeaderLine("ex_non_rss", Flags);
					}
					else if(paramName.Equals("@atom"))
					{
						Flags.Format = "atom";
					}
					else if(paramName.Equals("@csize"))
					{
						Flags.CSize = Value;
					}
					else if(paramName.Equals("@soap"))
					{
						Flags.Format = "soap";
					}
					else if(paramName.Equals("@fmtoptions"))
					{
						MelmeTroUtils.AppendHeaderLine(Value, Flags);
					}
					else if(paramName.Equals("@wsdl"))
					{
						Flags.Mode = "info";
						Flags.Format = "wsdl";
					}
					else if(paramName.StartsWith("@odata"))
					{
						Flags.Format = "odata";
					}
					else if(paramName.StartsWith("@dsdefault"))
					{
						Flags.Format = "dsdefault";
					}
					else if(paramName.Equals("@phone"))
					{
						Flags.Format = "phone";
					}
					else if(paramName.Equals("@phoneinfo"))
					{
						Flags.Format = "phoneinfo";
						Flags.Mode = "info";
					}
					else if(paramName.Equals("@"+AuthSettingNames.AuthTokenParam))
					{
						Flags.AuthToken = Value;
					}
					else if(formatGiven)
					{
						Flags.Format = Value;
					}
					else if(paramName.StartsWith("@ns:"))
					{
						AttributeWriter ___nss = new AttributeWriter();
						___nss.Parse("xml"+(StringSlicer.SubstringFrom(paramName, 1))+"="+Value);
						if(___nss.Name != null)
						{
							inputItem.AddExtraAttr(___nss.Name, ___nss.Value);
						}
					}
					else if(paramName.StartsWith("@xmlns:"))
					{
						AttributeWriter ___nss = new AttributeWriter();
						___nss.Parse(StringSlicer.SubstringFrom(paramName, 1)+"="+Value);
						if(___nss.Name != null)
						{
							inputItem.AddExtraAttr(___nss.Name, ___nss.Value);
						}
					}
					else
					{
						inputItem.SetAttributeValues(paramName, (ObjectList)null);
					}
				}
			}
		}

		public void SetCallback(IEventListener callback)
		{
			_callback.Push(callback);
		}

		public void SetInput(MirorelItem input)
		{
			_input.Push(input);
		}

		public void CallCallback(MirorelItem input)
		{
			IEventListener c = GetCallback();
			c.HandleChange(this, input);
		}

		public void CallTopCallback(MirorelItem input)
		{
			IEventListener c = (IEventListener)_callback.PeekAt(0);
			c.HandleChange(this, input);
		}

		public void SetMeta(MirorelItem meta)
		{
			_output.Push(meta);
		}

		public void SetOutput(MirorelItem tableName)
		{
			_rr.Push(tableName);
		}

		public void RemoveCallback(IEventListener callback)
		{
			_callback.Remove(callback, 0);
		}

		public void SetDepth(int lineNumber)
		{
			_depth = lineNumber;
		}

		public void SetSource(StreamWrapper responseBody)
		{
			_source = responseBody;
		}

		/// <summary>
		/// The source stream of the context.
		/// </summary>
		/// 
		public StreamWrapper GetInputSource()
		{
			StreamWrapper returnThis = _source;
			return returnThis;
		}

		public FeatureFlags GetBinder()
		{
			FeatureFlags returnThis = Flags;
			return returnThis;
		}

		public object GetObject(string key)
		{
			object returnThis;
			if(key != null)
			{
				string upperKey = key.ToUpper();
				if(__objects.ContainsKey(upperKey))
				{
					returnThis = __objects.GetValue(upperKey);
				}
				else
				{
					returnThis = null;
				}
			}
			else
			{
				returnThis = null;
			}
			return returnThis;
		}

		public void SetObject(string key, object value)
		{
			if(key != null)
			{
				string upperKey = key.ToUpper();
				if(value != null)
				{
					__objects.ReplaceValue(upperKey, value);
				}
				else
				{
					if(__objects.ContainsKey(upperKey))
					{
						__objects.Remove(upperKey);
					}
				}
			}
			else
			{
				throw new DetailedException("mirorel:setObject", "The 'objName' can not be null.");
			}
		}
	}
}
