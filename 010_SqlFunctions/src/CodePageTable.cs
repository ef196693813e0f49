using System;
using System.IO;

namespace SqlFunctions {
	/// <summary>
	/// Maps code page numbers to encoding names, looked up by number. Names are not unique (50220
	/// and 50222 both give "iso-2022-jp", and 20932 and 51932 differ only in case), so the table
	/// cannot be inverted by name.
	/// </summary>
	internal class CodePageTable {
		/// <summary>
		/// Dictionnary containing corespondance between codepage number and encoding name.
		/// </summary>
		public static TypedHashtable<int, string> CodePageNames = new TypedHashtable<int, string>();
		public static object SyncLock = new object();

		/// <summary>
		/// A static constructor runs once, before any code reads CodePageNames. The lock also keeps
		/// out any other code that locks the public SyncLock while the table is filled.
		/// </summary>
		static CodePageTable() {
			lock (SyncLock)
			{
				// Entries are added only to an empty table, so none is added twice. The order of
				// the Put calls has no effect on lookups.
				if (CodePageNames.GetCount() == 0)
				{
					CodePageNames.Put(37, "IBM037");
					CodePageNames.Put(437, "IBM437");
					CodePageNames.Put(500, "IBM500");
					CodePageNames.Put(708, "ASMO-708");
					CodePageNames.Put(720, "DOS-720");
					CodePageNames.Put(737, "ibm737");
					CodePageNames.Put(775, "ibm775");
					CodePageNames.Put(850, "ibm850");
					CodePageNames.Put(852, "ibm852");
					CodePageNames.Put(855, "IBM855");
					CodePageNames.Put(857, "ibm857");
					CodePageNames.Put(858, "IBM00858");
					CodePageNames.Put(860, "IBM860");
					CodePageNames.Put(861, "ibm861");
					CodePageNames.Put(862, "DOS-862");
					CodePageNames.Put(863, "IBM863");
					CodePageNames.Put(864, "IBM864");
					CodePageNames.Put(865, "IBM865");
					CodePageNames.Put(866, "cp866");
					CodePageNames.Put(869, "ibm869");
					CodePageNames.Put(870, "IBM870");
					CodePageNames.Put(874, "windows-874");
					CodePageNames.Put(875, "cp875");
					CodePageNames.Put(932, "shift_jis");
					CodePageNames.Put(936, "gb2312");
					CodePageNames.Put(949, "ks_c_5601-1987");
					CodePageNames.Put(950, "big5");
					CodePageNames.Put(1026, "IBM1026");
					CodePageNames.Put(1047, "IBM01047");
					CodePageNames.Put(1140, "IBM01140");
					CodePageNames.Put(1141, "IBM01141");
					CodePageNames.Put(1142, "IBM01142");
					CodePageNames.Put(1143, "IBM01143");
					CodePageNames.Put(1144, "IBM01144");
					CodePageNames.Put(1145, "IBM01145");
					CodePageNames.Put(1146, "IBM01146");
					CodePageNames.Put(1147, "IBM01147");
					CodePageNames.Put(1148, "IBM01148");
					CodePageNames.Put(1149, "IBM01149");
					CodePageNames.Put(1200, "utf-16");
					CodePageNames.Put(1201, "unicodeFFFE");
					CodePageNames.Put(1250, "windows-1250");
					CodePageNames.Put(1251, "windows-1251");
					CodePageNames.Put(1252, "windows-1252");
					CodePageNames.Put(1253, "windows-1253");
					CodePageNames.Put(1254, "windows-1254");
					CodePageNames.Put(1255, "windows-1255");
					CodePageNames.Put(1256, "windows-1256");
					CodePageNames.Put(1257, "windows-1257");
					CodePageNames.Put(1258, "windows-1258");
					CodePageNames.Put(1361, "Johab");
					CodePageNames.Put(10000, "macintosh");
					CodePageNames.Put(10001, "x-mac-japanese");
					CodePageNames.Put(10002, "x-mac-chinesetrad");
					CodePageNames.Put(10003, "x-mac-korean");
					CodePageNames.Put(10004, "x-mac-arabic");
					CodePageNames.Put(10005, "x-mac-hebrew");
					CodePageNames.Put(10006, "x-mac-greek");
					CodePageNames.Put(10007, "x-mac-cyrillic");
					CodePageNames.Put(10008, "x-mac-chinesesimp");
					CodePageNames.Put(10010, "x-mac-romanian");
					CodePageNames.Put(10017, "x-mac-ukrainian");
					CodePageNames.Put(10021, "x-mac-thai");
					CodePageNames.Put(10029, "x-mac-ce");
					CodePageNames.Put(10079, "x-mac-icelandic");
					CodePageNames.Put(10081, "x-mac-turkish");
					CodePageNames.Put(10082, "x-mac-croatian");
					CodePageNames.Put(12000, "utf-32");
					CodePageNames.Put(12001, "utf-32BE");
					CodePageNames.Put(20000, "x-Chinese_CNS");
					CodePageNames.Put(20001, "x-cp20001");
					CodePageNames.Put(20002, "x_Chinese-Eten");
					CodePageNames.Put(20003, "x-cp20003");
					CodePageNames.Put(20004, "x-cp20004");
					CodePageNames.Put(20005, "x-cp20005");
					CodePageNames.Put(20105, "x-IA5");
					CodePageNames.Put(20106, "x-IA5-German");
					CodePageNames.Put(20107, "x-IA5-Swedish");
					CodePageNames.Put(20261, "x-cp20261");
					CodePageNames.Put(20269, "x-cp20269");
					CodePageNames.Put(20108, "x-IA5-Norwegian");
					CodePageNames.Put(20127, "us-ascii");
					CodePageNames.Put(20273, "IBM273");
					CodePageNames.Put(20277, "IBM277");
					CodePageNames.Put(20278, "IBM278");
					CodePageNames.Put(20280, "IBM280");
					CodePageNames.Put(20284, "IBM284");
					CodePageNames.Put(20285, "IBM285");
					CodePageNames.Put(20290, "IBM290");
					CodePageNames.Put(20297, "IBM297");
					CodePageNames.Put(20420, "IBM420");
					CodePageNames.Put(20423, "IBM423");
					CodePageNames.Put(20424, "IBM424");
					CodePageNames.Put(20833, "x-EBCDIC-KoreanExtended");
					CodePageNames.Put(20838, "IBM-Thai");
					CodePageNames.Put(20866, "koi8-r");
					CodePageNames.Put(20871, "IBM871");
					CodePageNames.Put(20880, "IBM880");
					CodePageNames.Put(20905, "IBM905");
					CodePageNames.Put(20924, "IBM00924");
					CodePageNames.Put(20932, "EUC-JP");
					CodePageNames.Put(20936, "x-cp20936");
					CodePageNames.Put(20949, "x-cp20949");
					CodePageNames.Put(21025, "cp1025");
					CodePageNames.Put(21866, "koi8-u");
					CodePageNames.Put(28591, "iso-8859-1");
					CodePageNames.Put(28592, "iso-8859-2");
					CodePageNames.Put(28593, "iso-8859-3");
					CodePageNames.Put(28594, "iso-8859-4");
					CodePageNames.Put(28595, "iso-8859-5");
					CodePageNames.Put(28596, "iso-8859-6");
					CodePageNames.Put(28597, "iso-8859-7");
					CodePageNames.Put(28598, "iso-8859-8");
					CodePageNames.Put(28599, "iso-8859-9");
					CodePageNames.Put(28603, "iso-8859-13");
					CodePageNames.Put(28605, "iso-8859-15");
					CodePageNames.Put(29001, "x-Europa");
					CodePageNames.Put(38598, "iso-8859-8-i");
					CodePageNames.Put(50220, "iso-2022-jp");
					CodePageNames.Put(50221, "csISO2022JP");
					CodePageNames.Put(50222, "iso-2022-jp");
					CodePageNames.Put(50225, "iso-2022-kr");
					CodePageNames.Put(50227, "x-cp50227");
					CodePageNames.Put(51932, "euc-jp");
					CodePageNames.Put(51936, "EUC-CN");
					CodePageNames.Put(51949, "euc-kr");
					CodePageNames.Put(54936, "GB18030");
					CodePageNames.Put(52936, "hz-gb-2312");
					CodePageNames.Put(57002, "x-iscii-de");
					CodePageNames.Put(57003, "x-iscii-be");
					CodePageNames.Put(57004, "x-iscii-ta");
					CodePageNames.Put(57005, "x-iscii-te");
					CodePageNames.Put(57006, "x-iscii-as");
					CodePageNames.Put(57007, "x-iscii-or");
					CodePageNames.Put(57008, "x-iscii-ka");
					CodePageNames.Put(57009, "x-iscii-ma");
					CodePageNames.Put(57010, "x-iscii-gu");
					CodePageNames.Put(57011, "x-iscii-pa");
					CodePageNames.Put(65000, "utf-7");
					CodePageNames.Put(65001, "utf-8");
				}
			}
		}
	}

	/// <summary>
	/// A class to read INI files.
	/// </summary>
	internal class IniFile {
		/// <summary>
		/// Sections name index.
		/// </summary>
		private TypedHashtable<string, int> sectionIndex = new TypedHashtable<string, int>();

		/// <summary>
		/// Sections list.
		/// </summary>
		private GrowList<IniSection> sections = new GrowList<IniSection>();

		/// <summary>
		/// Default constructor
		/// </summary>
		public IniFile() {
			//General
			this.sectionIndex.Put("", this.sections.I());
			// The default section holds lines that come before the first "[...]" header. It sits
			// at position 0 under the key "" and has a null name. Its position is read with I()
			// before Add, so the index points at the slot it is about to take.
			this.sections.Add(new IniSection(null));
		}

		/// <summary>
		/// Get sections names.
		/// </summary>
		/// <returns>Sections names list</returns>
		public GrowList<string> GetSectionNames() {
			GrowList<string> names = new GrowList<string>();

			// The default section always comes first, so the first name returned is null.
			for (int index = 0; index < this.sections.I(); index++) {
				names.Add(this.sections.W(index).GetName());
			}

			return names;
		}

		/// <summary>
		/// Get all properties names of a section.
		/// </summary>
		/// <returns>Properties names list, null if section does not exit.</returns>
		public GrowList<string> GetValues(string sectionName) {
			return this.FindValues(sectionName, null);
		}

		/// <summary>
		/// Get properties names for a section
		/// </summary>
		/// <returns>Properties names list, null if section does not exit.</returns>
		public GrowList<string> FindValues(string sectionName, string filter) {
			// A null section name means the default section, which is stored under "".
			if (sectionName == null) {
				sectionName = "";
			}

			sectionName = sectionName.ToLower();
			// Section keys are stored lower-cased, so the lookup ignores case. An unknown section
			// gives null, while a known section without properties gives an empty list.
			if (!this.sectionIndex.ContainsKey(sectionName)) {
				return null;
			}

			return this.sections.W(this.sectionIndex.GetItem(sectionName)).FindValues(filter);
		}

		/// <summary>
		/// Gets the value of a section property.
		/// </summary>
		/// <param name="sectionName">Section name</param>
		/// <param name="propertyName">Parameter name</param>
		/// <returns>Parameter value, null if section or property not found.</returns>
		public string GetValue(string sectionName, string propertyName) {
			// Null returns here cover two cases: an unknown section and a missing property.
			if (sectionName == null) {
				sectionName = "";
			}

			sectionName = sectionName.ToLower();
			if (!this.sectionIndex.ContainsKey(sectionName)) {
				return null;
			}

			return this.sections.W(this.sectionIndex.GetItem(sectionName)).GetValue(propertyName);
		}

		/// <summary>
		/// Init a INI class by reading INI file or stream.
		/// </summary>
		/// <param name="fileName">Filename</param>
		/// <returns>Ini class</returns>
		public static IniFile LoadFile(string fileName) {
			return IniFile.LoadFromSource(null, fileName);
		}

		/// <summary>
		/// Init a INI class by reading INI file or stream.
		/// </summary>
		/// <param name="context">Source context</param>
		/// <param name="fileName">Filename</param>
		/// <returns>Ini class</returns>
		public static IniFile LoadFromSource(IScriptContext context, string fileName) {
			StreamWrapper stream;

			if (StringUtil.Xh(fileName))
			{
				throw new MessageException("Filename must be set.");
			}

			//Try to open file
			stream = null;
			// Without a context, the name is opened as a file on disk. Only a missing file is
			// reported as a MessageException; other I/O errors propagate unchanged.
			if (context == null)
			{
				try {
					stream = new BufferedReadStream(new FileContentStream(fileName));
				} catch (System.IO.FileNotFoundException e) {
					throw new MessageException("Cannot open file: " + StringUtil.qD(e));
				}
			}
			else
			{
				stream = StringUtil.K(context, fileName);
			}
			try {
				return IniFile.ParseStream(stream);
			} finally {
				if (stream != null) {
					stream.Close();
				}
			}
		}

		/// <summary>
		/// Init a ini class by reading open input stram.
		/// </summary>
		/// <param name="input">Input stream</param>
		/// <returns>Ini class</returns>
		internal static IniFile ParseStream(StreamWrapper input) {
			IniFile iniFile;
			string content;
			string[] lines;
			IniSection section;
			int index;
			string currentLine;
			string sectionName;

			if (input == null)
			{
				throw new MessageException("InputStream is null.");
			}

			//Load file
			iniFile = new IniFile();
			// The whole input is read and decoded as UTF-8 before parsing, then split on "\n"
			// only.
			content = StringUtil.Kg(StringUtil.M(input), "utf-8");
			lines = StringUtil.oV(content, false, "\n");

			//Parse file
			section = iniFile.sections.W(0);
			// Lines before the first header go to the default section at position 0.
			for (index = 0; index < lines.Length; index++) {
				currentLine = StringUtil.Xf(lines[index]);

				// A header line opens a new section, and the following lines belong to it until
				// the next header. The index key is lower-cased, but the section keeps its name as
				// written.
				if (currentLine.StartsWith("[") && currentLine.EndsWith("]")) {
					sectionName = StringUtil2.U(currentLine, 1, currentLine.Length - 1);
					section = new IniSection(sectionName);
					// The position is read before Add, as in the constructor.
					iniFile.sectionIndex.Put(sectionName.ToLower(), iniFile.sections.I());
					iniFile.sections.Add(section);
				} else {
					section.ParseLine(currentLine);
				}
			}

			return iniFile;
		}

		/// <summary>
		/// Unescape a ini value.
		/// </summary>
		/// <param name="q">String to unescape</param>
		/// <returns>Parsed string</returns>
		public static string Unescape(string q) {
			SqlTextBuilder parsed = new SqlTextBuilder();

			// Null input gives an empty string, not null.
			if (q == null) {
				return parsed.ToString();
			}

			// One pair of matching outer quotes, either double or single, is removed before
			// escapes are read.
			if ((q.StartsWith("\"") && q.EndsWith("\"")) || (q.StartsWith("'") && q.EndsWith("'"))) {
				q = StringUtil2.U(q, 1, q.Length - 1);
			}

			for (int i = 0; i < q.Length; i++) {
				char c = q[i];
				// A backslash in the last position is kept as is.
				if (c == '\\' && i < q.Length - 1) {
					char nextChar = q[i + 1];

					switch (nextChar) {
						// Quote, apostrophe, semicolon
						case '\'':
						case '"':
						case ';':
						case '\\':
						case '#':
						case '=':
						case ':':
							parsed.Ym(nextChar);
							i++;
							break;

						// Special chars
						case 'b':
							parsed.Ym('\b');
							i++;
							break;
						case '0':
							parsed.Ym('\0');
							i++;
							break;
						case 'f':
							parsed.Ym('\f');
							i++;
							break;
						case 'n':
							parsed.Ym('\n');
							i++;
							break;

						case 'r':
							parsed.Ym('\r');
							i++;
							break;
						case 't':
							parsed.Ym('\t');
							i++;
							break;

						default:
							// Hex number
							if (nextChar == 'x' && i < q.Length - 5) {
								char d1, d2, d3, d4;
								d1 = q[i + 2];
								d2 = q[i + 3];
								d3 = q[i + 4];
								d4 = q[i + 5];
								if (IniFile.IsHexDigit(d1) && IniFile.IsHexDigit(d2) && IniFile.IsHexDigit(d3) && IniFile.IsHexDigit(d4)) {
									// Digits are combined from high to low: "\x0041" gives 0x0041,
									// which is 65, or 'A'.
									char newChar = (char)((IniFile.HexValue(d1) << 12) + (IniFile.HexValue(d2) << 8) + (IniFile.HexValue(d3) << 4) + IniFile.HexValue(d4));
									parsed.Ym(newChar);
									// Together with the loop's i++, this skips all six characters
									// of "\xHHHH".
									i += 5;
									continue;
								}
							}
							parsed.Ym(c);
							break;
					}
				} else {
					parsed.Ym(c);
				}
			}

			return parsed.ToString();
		}

		/// <summary>
		/// Test if the value is a hex digit.
		/// </summary>
		/// <param name="q">Char to test</param>
		/// <returns>True if char is a hex digit, else false.</returns>
		private static bool IsHexDigit(char q) {
			return (q >= '0' && q <= '9') || (q >= 'A' && q <= 'F') || (q >= 'a' && q <= 'f');
		}

		/// <summary>
		/// Convert an hex value to an integer.
		/// </summary>
		/// <param name="q">Hex digit</param>
		/// <returns>Integer value for the hex digit</returns>
		private static int HexValue(char q) {
			// Valid only for characters accepted by IsHexDigit. For 'a' (97): 97 - 48 = 49, minus
			// 32 gives 17, minus 7 gives 10. For 'A' (65): 17 - 7 = 10. '7' stays 7.
			int val = q - '0';

			if (q >= 'a' && q <= 'f') {
				val -= 32; //U+
			}

			if (val > 9) {
				val -= 7; //EF
			}

			return val;
		}
	}

	/// <summary>
	/// A class to parse .ini sections.
	/// </summary>
	internal sealed class IniSection {
		/// <summary>
		/// Section name, null for default section.
		/// </summary>
		private string name = null;

		/// <summary>
		/// Parameter name index.
		/// ("properties name in lowered", "properties index in content list")
		/// </summary>
		private TypedHashtable<string, int> propertyIndex = new TypedHashtable<string, int>();

		/// <summary>
		/// Paramter list.
		/// </summary>
		private GrowList<IniEntry> entries = new GrowList<IniEntry>();

		/// <summary>
		/// Default constructor
		/// </summary>
		public IniSection(string a) {
			// A null name marks the default section.
			this.name = a;
		}

		/// <summary>
		/// Get current section name
		/// </summary>
		/// <returns>Section name</returns>
		public string GetName() {
			return this.name;
		}

		/// <summary>
		/// Get properties names of the section matching a pattern.
		/// </summary>
		/// <returns>Properties names list</returns>
		public GrowList<string> FindValues(string a) {
			GrowList<string> names = new GrowList<string>();

			// Entries keep file order, including comments and blank lines; only Kind 0 entries are
			// properties.
			for (int i = 0; i < this.entries.I(); i++) {
				IniEntry entry = this.entries.W(i);

				//Properties only
				if (entry.Kind == 0) {
					// With the filter "*", every property passes. Otherwise both name and pattern
					// are lower-cased, so matching ignores case. Names are returned as written.
					if (!StringUtil.Xh(a) && !a.Equals("*") && !WildcardMatcher.MatchPattern(entry.Key.ToLower(), a.ToLower())) {
						continue;
					}

					names.Add(entry.Key);
				}
			}

			return names;
		}

		/// <summary>
		/// Gets the value of a property.
		/// </summary>
		/// <param name="a">Paramter name</param>
		/// <returns>Parameter value, null if property not found.</returns>
		public string GetValue(string a) {
			// Keys are indexed lower-cased, so the lookup ignores case. A property written without
			// a separator has a null Value, which cannot be told apart from a missing one here.
			if (a == null) {
				a = "";
			}

			a = a.ToLower();
			if (!this.propertyIndex.ContainsKey(a)) {
				return null;
			}

			return this.entries.W(this.propertyIndex.GetItem(a)).Value;
		}

		/// <summary>
		/// Parse a line and add it to the section
		/// </summary>
		/// <param name="a">Line to parse</param>
		public void ParseLine(string a) {
			IniEntry val;
			int index;
			bool isQuoted;
			char quoteChar;

			a = StringUtil.Xf(a);
			val = new IniEntry();

			//Whitespace
			if (StringUtil.Xh(a)) {
				// Blank and comment lines are kept as entries but are never indexed.
				val.Kind = 2; //WHITESPACE
				val.Value = a;
			} else if (a.StartsWith(";") || a.StartsWith("#")) {
				//Comments
				val.Kind = 1; //COMMENT
				val.Value = a;
			} else {
				//Parameter: Name
				val.Kind = 0; //PARAMETER
				// A name may be quoted with " or '. quoteChar is used only while isQuoted is true.
				isQuoted = a.StartsWith("\"") || a.StartsWith("'");
				quoteChar = a[0];
				// The scan stops at the first '=' or ':' outside quotes. A backslash skips the
				// next character, so an escaped separator stays in the name. If no separator is
				// found, the scan ends at a.Length and the whole line becomes the name.
				for (index = isQuoted ? 1 : 0; index < a.Length; index++) {
					char c = a[index];
					if (c == '\\' && index < (a.Length - 1)) {
						//Escaped char, skip next one and it's ok
						index++;
					} else if (isQuoted && c == quoteChar) {
						//End of qoutted string
						isQuoted = false;
					} else if (!isQuoted && (c == '=' || c == ':')) {
						//End of parameter name
						break;
					}
				}

				// The name also goes through Unescape, which removes its outer quotes.
				val.Key = IniFile.Unescape(StringUtil.Xf(StringUtil2.U(a, 0, index)));

				//Parameter: Value
				if (index < a.Length) {
					val.Value = IniFile.Unescape(StringUtil.Xf(StringUtil2.d(a, index + 1)));
				}

				// The position is read before the Add below, so it points at this entry.
				this.propertyIndex.Put(val.Key.ToLower(), this.entries.I());
			}
			this.entries.Add(val);
		}

	}

	/// <summary>
	/// A class to store an Ini parameter
	/// </summary>
	internal sealed class IniEntry {
		/// <summary>
		/// Type (0=Parameter,1=Comment,2=Whitespace)
		/// </summary>
		public int Kind = 0;

		/// <summary>
		/// Value
		/// </summary>
		public string Value = null;

		/// <summary>
		/// Comment / parameter name
		/// </summary>
		public string Key = null;
	}


}
