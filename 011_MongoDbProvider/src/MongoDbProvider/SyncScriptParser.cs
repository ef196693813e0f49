/*
 * Turns an XML sync script into SyncBlock objects through the reader's element callbacks. state
 * tracks position: 0 outside any sync element, 4 directly inside one, 1 in before, 2 in after, and
 * 3 inside a table element, whose child elements become columns. A before element starts a new
 * SyncTable and the following after element fills the same one, so each before/after pair shares
 * one item. The first error is stored, later start and end callbacks return early, and GetBlocks
 * throws it.
 */
using EvdeFen.Sql;
using System;

namespace MongoDbProvider
{
	internal class SyncScriptParser : IStreamWriterA
	{
		private int state = 0;

		private XmlTagReader reader;
		private Exception error;
		private String script = null;
		private String columnName = "";
		private ItemList<ColumnValue> columns;
		private TextBuffer buffer;
		private ItemList<SyncBlock> blocks = new ItemList<SyncBlock>();
		private SyncBlock currentBlock = null;

		public SyncScriptParser(String a)
		{
			reader = new XmlTagReader(this, new object());
			reader.H();
			reader.g("CacheContent=false");
			state = 0;
			script = a;
			this.buffer = new TextBuffer();
		}

		/// <summary>
		/// Errors recorded by the callbacks are thrown only after the reader call returns.
		/// </summary>
		public SyncBlock[] GetBlocks()
		{
			reader.E(script);
			if (this.error != null)
			{
				throw this.error;
			}
			return blocks.H(typeof(SyncBlock));
		}

		/// <summary>
		/// Text is kept only inside a column element (state 3); a new buffer is created when an end
		/// tag has dropped the old one.
		/// </summary>
		public void AppendContent(String a)
		{
			if (state == 3)
			{
				if (this.buffer == null)
				{
					this.buffer = new TextBuffer();
				}
				this.buffer.lz(StringUtil.ov(a));
			}
		}

		public void OnText(String a)
		{
		}

		public void OnEndElement(String a, String b, String c, bool d)
		{
			if (this.error != null)
			{
				return;
			}
			String stringG = StripPrefix(b);
			// Closing a column element stores its text under columnName in the list chosen by the
			// enclosing table element.
			if (state == 3 && NameEquality.c(stringG, columnName))
			{
				if (columns != null)
				{
					columns.Add(new ColumnValue(columnName, this.buffer.ToString()));
				}
			}
			else if (NameEquality.c(stringG, "after"))
			{
				if (currentBlock != null)
				{
					currentBlock.CurrentItem = null;
				}
				state = 2;
			}
			else if (NameEquality.c(stringG, "before"))
			{
				state = 1;
			}
			else if (NameEquality.c(stringG, "sync"))
			{
				currentBlock = null;
				columns = null;
				state = 0;
			}
			// Dropped after every end tag; each column's start tag gives it a fresh buffer.
			this.buffer = null;
		}

		public void OnComment(String a)
		{
		}

		public void OnWarningCode(int a, String b)
		{
		}

		public void OnAttributes(String a, String[] b)
		{
		}

		public void OnEvdeFen(String a)
		{
		}

		public void OnProcessingInstruction(String a)
		{
		}

		public void OnEntity(String a)
		{
		}

		public void OnNamespace(String a, String b)
		{
		}

		public void OnStartElement(String a, String b, String c, bool d)
		{
			if (this.error != null)
			{
				return;
			}
			String stringG = StripPrefix(b);
			if (NameEquality.c(stringG, "after"))
			{
				{
					// An after element with no preceding before gets an item of its own.
					if (currentBlock.CurrentItem == null)
					{
						currentBlock.CurrentItem = currentBlock.AddItem();
					}
					state = 2;
					// Once isupsert has marked an item it stays marked; attribute names are
					// XML-decoded first, and an attribute whose check throws is skipped.
					if (!currentBlock.CurrentItem.S)
					{
						for (int h = 0; h < reader.g(); h++)
						{
							try
							{
								if (StringUtil.eq(DecodeName(reader.i(h)), "isupsert") && StringUtil.ev(StringUtil.ov(reader.x(h)), false))
								{
									currentBlock.CurrentItem.S = true;
									break;
								}
							}
							catch (Exception)
							{
							}
						}
					}
				}
			}
			else if (NameEquality.c(stringG, "before"))
			{
				// Every before element starts a new item, so before has to come first within a
				// pair.
				currentBlock.CurrentItem = currentBlock.AddItem();
				state = 1;
			}
			else if (NameEquality.c(stringG, "sync"))
			{
				currentBlock = new SyncBlock();
				blocks.Add(currentBlock);
				state = 4;
			}
			else if (state == 2 || state == 1)
			{
				if (currentBlock.CurrentItem == null)
				{
					this.error = new Exception("The <before> and <after> blocks must be contained in <sync> blocks. More than one set of <before> and <after> blocks must appear in pairs. Error Position: (" + reader.cge + "," + reader.Y() + ").");
				}
				else
				{
					bool flag = false;
					SyncTable a = currentBlock.CurrentItem;
					String text = a.C;
					// A table element with exactly the attributes catalog, schema and name, in
					// that order, sets the item's values from them and adds no columns; any other
					// element gives the table name itself.
					if ("table".Equals(stringG) && reader.g() == 3 && "catalog".Equals(DecodeName(reader.i(0))) && "schema".Equals(DecodeName(reader.i(1))) && "name".Equals(DecodeName(reader.i(2))))
					{
						flag = true;
					}
					if (flag)
					{
						a.r = StringUtil.ov(reader.x(0));
						a.bhv = StringUtil.ov(reader.x(1));
						a.C = StringUtil.ov(reader.x(2));
						a.H = true;
					}
					else if (text.Length == 0)
					{
						a.C = stringG;
					}
					else
					{
						// Later table elements in the same item must repeat the first table name.
						if (!NameEquality.c(text, stringG))
						{
							this.error = new Exception("The table name does not match. Expected: [" + text + "]. Error Position: (" + reader.cge + "," + reader.Y() + ").");
						}
					}
					// Columns go to A under after and to bhw under before.
					columns = ((state == 2) ? a.A : a.bhw);
					if (!flag)
					{
						for (int h = 0; h < reader.g(); h++)
						{
							columns.Add(new ColumnValue(DecodeName(reader.i(h)), StringUtil.ov(reader.x(h))));
						}
					}
					state = 3;
				}
			}
			else if (state == 3)
			{
				// Inside a table element each child element is a column; AppendContent collects
				// its text and the end tag stores it.
				columnName = stringG;
				this.buffer = new TextBuffer();
			}
			else
			{
				// Elements outside any sync element are ignored; any other unexpected element is
				// an error.
				if (state != 0)
				{
					this.error = new Exception("Unexpected element encountered: [" + b + "]");
				}
			}
		}

		public void OnDeclaration(String a, String b)
		{
		}

		private static String StripPrefix(String a)
		{
			String text = a;
			int num;
			if ((num = text.IndexOf(':')) > -1)
			{
				text = NameEquality.u(a, num + 1);
			}
			String text2 = text;
			return text2;
		}

		/// <summary>
		/// Uses XmlConvert.DecodeName, so an escaped name such as my_x0020_col becomes my col.
		/// </summary>
		private static String DecodeName(String a)
		{
			String str = System.Xml.XmlConvert.DecodeName(a);
			return str;
		}
	}
}
