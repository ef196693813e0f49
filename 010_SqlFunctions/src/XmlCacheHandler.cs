/*
 * Captures the content of elements whose paths match registered excluded paths while XML is fed
 * through the IFileOperations callbacks. MarkIfExcluded appends each opened element's unprefixed
 * name to pathBuilder and starts capturing when StringUtil2.J accepts a registered path against
 * it. While capturing, WriteText and WriteAttributeValue add to contentBuffer. CloseElement stores
 * the buffer under the path once the element that started the capture closes, then passes
 * pathBuilder a length that leaves out that element's '/' and name. The other callbacks ignore
 * their input.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace SqlFunctions
{
	internal class XmlCacheHandler : IFileOperations
	{
		protected internal SqlTextBuilder pathBuilder = new SqlTextBuilder();
		protected internal SqlTextBuilder contentBuffer = new SqlTextBuilder();
		protected internal bool isCapturing = false;
		private string captureStartPath = null;
		protected internal SqlTextBuilder errorBuffer = new SqlTextBuilder();
		private GrowList<string> excludedPaths = new GrowList<string>();
		private TypedHashtable<string, GrowList<string>> cachedValues = new TypedHashtable<string, GrowList<string>>();
		protected internal MetadataAdapter cacheQuery;
		private string encoding = "utf-8";
		public void AddExcludedPath(string path)
		{
			excludedPaths.Add((object)path);
		}

		/// <summary>
		/// Passes this handler to a new MetadataAdapter, applies its settings and runs it over
		/// query; the result is true when errorBuffer.U() is 0 afterwards.
		/// </summary>
		public bool TryBeginCache(string query)
		{
			cacheQuery = new MetadataAdapter(this);
			cacheQuery.SetSchemaMode(false);
			cacheQuery.SetCaseSensitive(false);
			cacheQuery.ResolveAlias("CacheContent=false");
			cacheQuery.ResolveAlias("CheckPendingException=false");
			cacheQuery.RemoveEntry(query);
			return errorBuffer.U() == 0;
		}

		public virtual void MarkIfExcluded(string namespaceUri, string name, string qualifiedName, bool empty)
		{
			name = this.StripPrefix(name);
			pathBuilder.Ym("/").Ym(name);
			string path = pathBuilder.ToString();
			System.Collections.IEnumerator enumerator;
			for (enumerator = excludedPaths.GetEnumerator(); enumerator.MoveNext();)
			{
				string excluded = (string)(enumerator.Current);
				if (StringUtil2.J(excluded, path))
				{
					// Only the first match records captureStartPath, so a match nested inside a
					// capture does not move its end point.
					if (!isCapturing)
					{
						captureStartPath = path;
					}
					isCapturing = true;
					break;
				}
			}
		}

		public virtual void CloseElement(string namespaceUri, string name, string qualifiedName, bool empty)
		{
			name = this.StripPrefix(name);
			// Capturing ends only when the path is back at the element that started it; closings
			// nested inside leave the buffer growing.
			if (isCapturing && pathBuilder.ToString() == captureStartPath)
			{
				try
				{
					string path = pathBuilder.ToString();
					// Repeated captures of one path are appended to that path's list in order.
					if (cachedValues.ContainsKey((object)path))
					{
						cachedValues.GetItem(path).Add((object)contentBuffer.ToString());
					}
					else
					{
						GrowList<string> values = new GrowList<string>();
						values.Add((object)contentBuffer.ToString());
						cachedValues.Put(path, values);
					}
				}
				finally
				{
					isCapturing = false;
					contentBuffer = new SqlTextBuilder();
				}
			}
			// name was stripped of its prefix above, so its length matches what MarkIfExcluded
			// appended.
			int length = pathBuilder.U() - (name.Length + 1);
			pathBuilder.o(length);
		}

		public void WriteText(string text)
		{
			if (isCapturing)
			{
				try
				{
					contentBuffer.Ym(StringUtil.no(text));
				}
				catch (Exception ex)
				{
					errorBuffer.Ym(StringUtil.qD(ex));
				}
			}
		}

		public void OnComment(string text)
		{
		}

		public void OnEvdefen(string text)
		{
		}

		public void OnWhitespace(int count, string text)
		{
		}

		public void OnEntityList(string name, string[] values)
		{
		}

		public void OnProcessingInstruction(string text)
		{
		}

		public void OnDeclaration(string text)
		{
		}

		public void OnEntity(string name)
		{
		}

		public void WriteAttributeValue(string name, string value)
		{
			if (isCapturing)
			{
				contentBuffer.Ym(value);
			}
		}

		public void OnAttribute(string name, string value)
		{
		}

		protected internal string StripPrefix(string name)
		{
			int position = name.IndexOf(':');
			if (position > -1)
			{
				return StringUtil2.d(name, position + 1);
			}
			else
			{
				return name;
			}
		}
	}
}
