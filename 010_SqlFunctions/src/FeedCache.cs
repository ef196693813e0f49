/*
 * Collects feed items, merges them with a disk cache and writes the cache back. As an IRowWriter,
 * Handle clones each item the feed source produces into items. ExecuteFeedItem runs the source
 * with this object passed to the context and then applies Mode. Default keeps everything, append
 * falls back to the cache when nothing was read, cache-only reads only the cache, and discard
 * keeps just the items not already cached. Position 0 of each list holds a header item, not a feed
 * entry.
 */
using System;

namespace SqlFunctions
{
	internal sealed class FeedCache : IRowWriter{

		/// <summary>
		/// Does nothing for a null or empty list. Element 0 is stamped with an RFC 1123 cached date
		/// and becomes the FeedWriter header, and the rest go through Handle. An IOException
		/// becomes a LogException, while a LogException is passed to writer.Fail and not rethrown.
		/// </summary>
		public static void CacheFeedItems(RequestContext context, ValueList items, String fileName){
			if (items != null && items.T() != 0){
				if (fileName == null)
					throw new LogException("mirorel:cache", "A file name should be specified to use feed caching.");
				AttributeItem header = (AttributeItem)items.J(0);
				String date = System.DateTime.Now.ToString("r");
				IFileSystem fileSystem = (IFileSystem)context.ek("file.service");
				StreamWrapper stream = null;
				FeedWriter writer = null;
				try{
					header.SetAttr("mirorel:cached_date", (date!=null? date: ""));
					stream = (StreamWrapper)fileSystem.OpenStream(fileName, "wf", true);
					writer = new FeedWriter();
					writer.U = header;
					writer.byq = stream;
					for (int i = 1; i < items.T(); i++)
						writer.Handle(null, (AttributeItem)items.J(i));
				}
				catch (System.IO.IOException ex){
					throw new LogException("mirorel:cache", "Failed to cache the feed due to the following error. " + ExceptionFormatter.T(ex));
				}
				catch(LogException ex){
					if (writer != null)
						writer.Fail(null, ex);
				}
				finally{
					// Flush runs on every exit once a writer exists; errors closing the stream are
					// ignored.
					if (writer != null)
						writer.Flush(null);
					if(stream != null){
						try{
							stream.Close();
						}
						catch(System.Exception)
						{}
					}
				}
			}
		}

		public string CachedDate = null;
		public string CacheFileName = null;
		public int CacheMode = CacheInMemory;
		public bool MatchOnLink = false;
		private ValueList items = new ValueList();
		public int Mode = ModeDefault;
		public AttributeItem CurrentItem = null;
		private ValueList previousItems = new ValueList();
		private ITokenHandler feedSource = null;
		public int ItemIndex = 0;
		private string url = "";
		public bool IsInline = false;

		public FeedCache(string source, string url){
			this.url = url;
			feedSource = TextUtil2.v(source, url);
		}

		public FeedCache(RequestContext context, string source, string url){
			this.url = url;
			feedSource = TextUtil2.q(context, source, url);
		}

		public FeedCache(RequestContext context, string source, ITextSource text){
			feedSource = new OperationStatement(text);
		}

		/// <summary>
		/// Guids win when both items have one; links are compared only when a guid is missing on
		/// either side and matchOnLink is set. Example: guids "a" and "b" with equal links give
		/// false.
		/// </summary>
		private bool IsSameItem(AttributeItem first, AttributeItem second, bool matchOnLink){
			string firstGuid = first.TryGetAttr("rss:guid", false);
			string secondGuid = second.TryGetAttr("rss:guid", false);
			string firstLink = first.TryGetAttr("rss:link", false);
			string secondLink = second.TryGetAttr("rss:link", false);
			if (firstGuid != null && secondGuid != null)
				return firstGuid.Equals(secondGuid);
			if (firstLink != null && secondLink != null && matchOnLink)
				return firstLink.Equals(secondLink);
			return false;
		}

		public void Handle(RequestContext context, AttributeItem item){
			AttributeItem copy = AttributeItem.Clone(item, false);
			items.h(copy);
		}

		public ValueList GetItems(){
			return items;
		}

		public void ExecuteFeed(RequestContext context){
			this.ExecuteFeedItem(context, new AttributeItem());
		}

		public void ExecuteFeedItem(RequestContext context, AttributeItem input){
			if (Mode == ModeDiscard || Mode == ModeDefault || Mode == ModeAppend){
				AttributeItem saved = new AttributeItem();
				context.eY(saved);
				context.eP(input);
				try{
					if (!IsInline)
						context.en(new AttributeItem());
					context.ew(this);
					feedSource.ReadFeedFile(context, false);
					// In append mode an empty read loads the cache instead; otherwise input is
					// placed through items.OA at position 0 as the header.
					if (Mode == ModeAppend && items.T() <= 0)
						LoadCache(context);
					else
						items.OA(input, 0);
				}
				finally{
					// These calls run even when the read throws; U is paired with en by the same
					// IsInline test.
					context.F();
					context.JO();
					context.z();
					if (!IsInline)
						context.U();
				}
			}
			else if (Mode == ModeCacheOnly){
				LoadCache(context);
			}

			// cached stays null outside discard mode, and only discard mode writes it.
			ValueList cached = null;
			if (Mode == ModeDiscard){
				// Example: fresh items header, A, B and a cache of marker, A give items header, B
				// and cached marker, A, plus a key for B.
				previousItems = items;
				items = new ValueList();
				LoadCache(context);
				cached = items;
				items = new ValueList();
				items.OA(previousItems.J(0), 0);
				AttributeItem marker = new AttributeItem();
				marker.SetAttr("rss:treatas", "");
				if (cached.T() > 0)
					cached.Remove((object)0);
				// A marker with an empty rss:treatas is put at position 0 of cached, in the header
				// slot.
				cached.OA(marker, 0);
				for (int k = 1; k < previousItems.T(); k++){
					AttributeItem item = (AttributeItem)previousItems.J(k);
					bool found = false;
					// Each fresh item is searched forward from its own index k, then backward from
					// k-1 down to 1, so an entry at the same position is checked first.
					for (int o = k; o < cached.T(); o++){
						if (this.IsSameItem(item, (AttributeItem)cached.J(o), MatchOnLink)){
							found = true;
							break;
						}
					}
					if (!found){
						for (int o = k - 1; o >= 1 && o < cached.T(); o--){
							if (this.IsSameItem(item, (AttributeItem)cached.J(o), MatchOnLink)){
								found = true;
								break;
							}
						}
					}
					// A new item goes to the output, and cached gets a key item holding only its
					// guid and, with MatchOnLink, its link, so a later run loading this cache
					// treats it as seen.
					if (!found){
						items.Add((object)item);
						AttributeItem key = new AttributeItem();
						bool hasKey = false;
						if (item.GetAttr("rss:guid") != null){
							key.PutAttr("rss:guid", item.GetAttr("rss:guid"));
							hasKey = true;
						}
						if (item.GetAttr("rss:link") != null && MatchOnLink){
							key.PutAttr("rss:link", item.GetAttr("rss:link"));
							hasKey = true;
						}
						if (hasKey)
							cached.Add((object)key);
					}
				}
			}

			// Nothing is written without CacheFileName, and cache-only mode never writes.
			if (CacheFileName != null){
				if (Mode == ModeDefault || Mode == ModeAppend)
					CacheFeedItems(context, items, CacheFileName);
				else if (Mode == ModeDiscard)
					CacheFeedItems(context, cached, CacheFileName);
			}
		}

		private string AppendQuery(string url, AttributeItem input){
			string result = url;
			string query = TextUtil2.d(input);
			if (!query.Equals(""))
				result = result + "?" + query;
			return result;
		}

		public AttributeItem GetItem(int index){
			try{
				return (AttributeItem)items.J(index);
			}
			catch(System.Exception){
				return null;
			}
		}

		public int GetItemCount(){
			return items.T();
		}

		private void LoadCache(RequestContext context){
			if (this.IsInline)
				TextUtil2.GA(this.AppendQuery(url, context.y()));
			else
				TextUtil2.GA(url);

			// Only CacheOnDisk loads anything; with CacheInMemory, items is left as it was.
			if (CacheMode == CacheOnDisk){
				if (CacheFileName == null)
					throw new LogException("mirorel:cache", "A file name should be specified to use feed caching.");
				LockFile cacheFile = new LockFile(CacheFileName);
				if (cacheFile.d()){
					CachedDate = new System.DateTime(cacheFile.h()).ToString("r");
					try{
						AttributeItem saved = context.J();
						AttributeItem header = new AttributeItem();
						context.eP(header);
						context.eY(saved);
						context.ew(this);
						string path = CacheFileName;
						if (path.IndexOf("://") == -1)
							path = "file://" + path;
						FileFeedSource reader = new FileFeedSource(path, true);
						reader.ReadFeedFile(context, false);
						items.OD(0, header);
					}
					finally{
						context.z();
						context.JO();
						context.F();
					}
				}
			}
		}

		/// <summary>
		/// These are plain static fields; Mode starts at ModeDefault, which is 1, and CacheMode
		/// starts at CacheInMemory, which is 0.
		/// </summary>
		public static int CacheOnDisk = 1;
		public static int ModeDefault = 1;
		public static int ModeCacheOnly = 2;
		public static int ModeAppend = 3;
		public static int ModeDiscard = 0;
		public static int CacheInMemory = 0;
	}
}
