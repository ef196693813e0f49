/*
 * Parses sectioned configuration text one character at a time and reports sections, tag names and
 * values to an IConfigHandler. Input is read in 1024-byte chunks and handed to a ChunkWriter that
 * has this parser as its sink. ProcessChar then drives a state machine whose state and text buffer
 * carry over between chunks. Before the first section header, lines may hold include or includedir
 * directives; each target that FileSession.m() accepts is parsed by a child parser sharing the
 * handler and the search directory list. At end of input a pending value is flushed and the last
 * section is closed.
 */
using System;

namespace MongoDbProvider
{
	/// <summary>	Parser for configuration files with sections, tags and include directives	</summary>
	internal sealed class ConfigFileParser : ITokenSink
	{
		/// <summary>
		/// ProcessChar state: 0 before any section, 1 section name, 2 section body, 3 tag name, 4
		/// blanks before '=', 5 value, 6 comment, 7 directive word, 8 include path, 9 includedir
		/// path, 10 rest of an unknown directive line.
		/// </summary>
		private int state;
		private IConfigHandler handler;
		private ChunkWriter chunkWriter;
		/// <summary>
		/// Holds the token being read in the current state; emitted tokens are cleared with F(0) so
		/// the next token starts empty.
		/// </summary>
		private TextBuffer buffer;
		/// <summary>
		/// Stays -1 until the first [name] header; it only counts headers and tells whether a
		/// previous one must be closed, while nested { } sections leave it unchanged.
		/// </summary>
		private int sectionIndex;
		/// <summary>
		/// Created on first use and shared by reference with child parsers from CreateChild.
		/// </summary>
		private ItemList<string> includeDirectories;

		/// <summary>	Constructor	</summary>
		public ConfigFileParser(IConfigHandler a)
		{
			this.handler = a;
			this.chunkWriter = new ChunkWriter(1024, this);
			this.state = 0;
			this.sectionIndex = -1;
			this.buffer = new TextBuffer(100);
		}

		/// <summary>	Additional search directory	</summary>
		public void AddIncludeDirectory(string a)
		{
			if (this.includeDirectories == null)
			{
				this.includeDirectories = new ItemList<string>();
			}
			this.includeDirectories.Add(a);
		}

		/// <summary>	Read file	</summary>
		public void ParseFile(string a)
		{
			FileSession obj_0 = new FileSession(a);

			// Fail throws, so parsing never starts for a file that fails either check.
			if (!(obj_0.m() && obj_0.v()))
			{
				ConfigFileParser.Fail("Unable to open the file '" + a + "'");
			}

			obj_0 = new FileSession(a).p();
			string string_0 = obj_0.H();

			// A non-empty H() of the p() session joins the search list that include directives
			// with an empty H() are tried against.
			if (!(string_0 == null || string_0.Length <= 0))
			{
				this.AddIncludeDirectory(string_0);
			}

			this.ParseFromPath(a);
		}

		/// <summary>	Reads from stream	</summary>
		public void ParseStream(BinaryValue a)
		{
			byte[] byte_0 = new byte[1024];
			int int_0 = -1;

			// Reads until AG returns -1; a return of 0 still loops and passes an empty range on.
			for (; (int_0 = a.AG(byte_0)) > -1; )
			{
				this.chunkWriter.k(byte_0, 0, int_0);
			}

			// Only a value still pending in state 5 is flushed, so a last value line without a
			// line break is kept; partial tokens in any other state are dropped.
			if (this.buffer.n() > 0)
			{
				switch (this.state)
				{
				case 5:
					this.OnValue(this.buffer.ToString());
					this.buffer.F(0);
					this.state = 2;
					break;
				}
			}

			// The last [name] section has no following header to close it, so it is closed here.
			if (this.sectionIndex > -1)
			{
				this.OnSectionEnd();
			}
		}

		/// <summary>	Specifies a file	</summary>
		public void ParseFromPath(string a)
		{
			FileReaderWrapper obj_0 = new FileReaderWrapper(a);

			try
			{
				this.ParseStream(obj_0);
			}
			finally
			{
				obj_0.Aj();
			}
		}

		/// <summary>	Analyze 1 char	</summary>
		public void ProcessChar(char a)
		{
			switch (this.state)
			{
			// Before any section, '[' starts a header and any other non-blank character starts a
			// directive word.
			case 0:
				if (ConfigFileParser.IsWhitespace(a))
				{
				}
				else if ('[' == a)
				{
					this.state = 1;
				}
				else
				{
					this.buffer.lz(a);
					this.state = 7;
				}

				break;
			case 1:
				if (']' == a)
				{
					// A new header first closes the previous header section, so the handler
					// receives start and end events in matching order.
					if (this.sectionIndex > -1)
					{
						this.OnSectionEnd();
					}

					this.sectionIndex++;
					this.OnSectionStart(this.buffer.ToString());
					this.buffer.F(0);
					this.state = 2;
				}
				else
				{
					this.buffer.lz(a);
				}

				break;
			case 2:
				if (ConfigFileParser.IsWhitespace(a))
				{
				}
				else if ((('#' == a) && (this.buffer.n() == 0)))
				{
					this.state = 6;
				}
				else if ('[' == a)
				{
					this.state = 1;
				}
				else if ('}' == a)
				{
					this.OnSectionEnd();
					this.state = 2;
				}
				else
				{
					this.buffer.lz(a);
					this.state = 3;
				}

				break;
			// A tag name must reach '=' on the same line; blanks may come before it through state
			// 4.
			case 3:
				if (ConfigFileParser.IsLineEnd(a))
				{
					ConfigFileParser.Fail("Invalid format. It expects no EOL in tag name.");
				}
				else if ('=' == a)
				{
					this.OnTagName(this.buffer.ToString());
					this.buffer.F(0);
					this.state = 5;
				}
				else if (ConfigFileParser.IsBlank(a))
				{
					this.OnTagName(this.buffer.ToString());
					this.buffer.F(0);
					this.state = 4;
				}
				else
				{
					this.buffer.lz(a);
				}

				break;
			case 4:
				if (ConfigFileParser.IsBlank(a))
				{
				}
				else if ('=' == a)
				{
					this.state = 5;
				}
				else
				{
					ConfigFileParser.Fail("Invalid format. It expects a '='.");
				}

				break;
			case 5:
				// Leading blanks of a value are skipped while the buffer is empty, and inner
				// blanks are kept; e.g. "port =  42\n" yields tag "port", then value "42".
				if ((ConfigFileParser.IsBlank(a) && (this.buffer.n() == 0)))
				{
				}
				else if ('{' == a)
				{
					this.OnSectionStart(null);
					this.state = 2;
				}
				else if ('}' == a)
				{
					this.OnSectionEnd();
					this.state = 2;
				}
				else if (ConfigFileParser.IsLineEnd(a))
				{
					this.OnValue(this.buffer.ToString());
					this.buffer.F(0);
					this.state = 2;
				}
				else
				{
					this.buffer.lz(a);
				}

				break;
			case 6:
				if (ConfigFileParser.IsLineEnd(a))
				{
					this.state = 2;
				}

				break;
			case 7:
				// The word is classified at its first blank: "include a.conf\n" goes to state 8
				// and emits path "a.conf", an unknown word sends the rest of its line to state 10,
				// and a line break before any blank fails.
				if (ConfigFileParser.IsBlank(a))
				{
					string string_0 = this.buffer.ToString();
					this.buffer.F(0);

					if (NameEquality.c(string_0, "includedir"))
					{
						this.state = 9;
					}
					else if (NameEquality.c(string_0, "include"))
					{
						this.state = 8;
					}
					else
					{
						this.state = 10;
					}
				}
				else if (ConfigFileParser.IsLineEnd(a))
				{
					ConfigFileParser.Fail("Invalid 'include' command. It expects a filename.");
				}
				else
				{
					this.buffer.lz(a);
				}

				break;
			case 8:
				if (ConfigFileParser.IsLineEnd(a))
				{
					string string_1 = this.buffer.ToString();
					this.buffer.F(0);
					// IncludeFile puts the state back to 0, so another directive or a header may
					// follow.
					this.IncludeFile(string_1);
				}
				else
				{
					this.buffer.lz(a);
				}

				break;
			case 9:
				if (ConfigFileParser.IsLineEnd(a))
				{
					string string_2 = this.buffer.ToString();
					this.buffer.F(0);
					this.IncludeDirectory(string_2);
				}
				else
				{
					this.buffer.lz(a);
				}

				break;
			case 10:
				if (ConfigFileParser.IsLineEnd(a))
				{
					this.state = 2;
				}

				break;
			}
		}

		/// <summary>	Analyze char [] 	</summary>
		public void ProcessBuffer(char[] a, int b, int c)
		{
			// c is an end index, not a count: (buf, 2, 5) processes buf[2], buf[3] and buf[4]; a
			// null array is ignored.
			if (a != null)
			{
				for (int int_0 = b; int_0 < c; int_0++)
				{
					this.ProcessChar(a[int_0]);
				}
			}
		}

		/// <summary>	Section start detection	</summary>
		private void OnSectionStart(string a)
		{
			// With no handler the event is dropped silently, as in the other three callbacks.
			if (this.handler != null)
			{
				this.handler.er(a);
			}
		}

		/// <summary>	Section end detection	</summary>
		private void OnSectionEnd()
		{
			if (this.handler != null)
			{
				this.handler.es();
			}
		}

		/// <summary>	Tag name detection	</summary>
		private void OnTagName(string a)
		{
			if (this.handler != null)
			{
				this.handler.eP(a);
			}
		}

		/// <summary>	Value tag detection	</summary>
		private void OnValue(string a)
		{
			if (this.handler != null)
			{
				this.handler.eU(a);
			}
		}

		/// <summary>	'include file' directive	</summary>
		private void IncludeFile(string a)
		{
			FileSession obj_0 = new FileSession(a);

			string string_0 = obj_0.B();
			string string_1 = obj_0.H();

			// Only names with an empty H() are searched in the include directories, in the order
			// they were added; the first candidate whose m() is true replaces obj_0.
			if (StringUtil.IsEmpty(string_1))
			{
				if (this.includeDirectories != null)
				{
					for (int int_0 = 0; int_0 < this.includeDirectories.MW(); int_0++)
					{
						FileSession obj_1 = new FileSession(StringUtil.i(this.includeDirectories.sV(int_0), string_0));

						if (obj_1.m())
						{
							obj_0 = obj_1;
							break;
						}
					}
				}
			}

			// The state is reset before the child runs and again in finally, so even a failing
			// include leaves this parser ready for the next line.
			this.state = 0;

			// An include whose session does not report m() is skipped without error.
			if (obj_0.m())
			{
				try
				{
					// The child keeps its own state and buffer but shares the handler, so its
					// events are delivered to the same handler.
					this.CreateChild().ParseFromPath(obj_0.q());
				}
				finally
				{
					this.state = 0;
				}
			}
		}

		/// <summary>	'includedir dir' directive	</summary>
		private void IncludeDirectory(string a)
		{
			FileSession obj_0 = new FileSession(a);
			this.state = 0;

			// Each name from L() goes through IncludeFile and so follows the same search and skip
			// rules as a single include.
			if (obj_0.m() && obj_0.x())
			{
				string[] arr_0 = obj_0.L();

				if (arr_0 != null)
				{
					for (int int_0 = 0; int_0 < arr_0.Length; int_0++)
					{
						this.IncludeFile(arr_0[int_0]);
					}
				}
			}
		}

		/// <summary>	Obtain a sub instance	</summary>
		private ConfigFileParser CreateChild()
		{
			// The directory list is shared, not copied, so both parsers see the same instance.
			ConfigFileParser obj_0 = new ConfigFileParser(this.handler);
			obj_0.includeDirectories = this.includeDirectories;

			return obj_0;
		}

		/// <summary>	Throws unexpected exception	</summary>
		private static void Fail(string a)
		{
			throw new System.Exception(a);
		}

		/// <summary>	Checks whether spaces or EOL or not	</summary>
		private static bool IsWhitespace(char a)
		{
			bool bool_0 = (ConfigFileParser.IsBlank(a) || ConfigFileParser.IsLineEnd(a));

			return bool_0;
		}

		/// <summary>	Checks whether it is a space string	</summary>
		private static bool IsBlank(char a)
		{
			bool bool_0 = (' ' == a || '\t' == a);

			return bool_0;
		}

		/// <summary>	Checks whether it is an EOL character	</summary>
		private static bool IsLineEnd(char a)
		{
			bool bool_0 = ('\r' == a || '\n' == a);

			return bool_0;
		}
	}
}
