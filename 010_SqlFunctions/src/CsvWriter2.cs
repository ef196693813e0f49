/*
 * Parses a character stream as delimited text and passes it to an IFileCleaner: each finished
 * field goes to output.DeleteFile and each finished row to output.Clear. Write, WriteChars,
 * WriteBuffer and OnCharacters feed characters one at a time into Process. Process is a state
 * machine whose state survives between calls, so a field or delimiter may be split across writes.
 * Delimiters of several characters are matched one character at a time; on a mismatch, the matched
 * prefix is fed back as field data. Complete must follow the last write to flush the pending field
 * and row and to reject an unclosed quote, and it resets the state for reuse.
 */
using System;

namespace SqlFunctions {
	internal class CsvWriter2 : ITextSink, ICharSink {
		private IFileCleaner output = null;
		private SqlTextBuilder buffer = new SqlTextBuilder();
		/// <summary>
		/// Value of buffer.U() taken after the last non-whitespace character added to an unquoted
		/// field; EmitField cuts the field there when trimming, which drops trailing whitespace.
		/// </summary>
		private int validLength = 0;
		public readonly string FieldDelimiter;
		private readonly string rowDelimiter;
		private int fieldDelimiterIndex;
		private int rowDelimiterIndex;
		/// <summary>
		/// Character that ended the previous row, kept so state 0 can tell a CRLF pair from a
		/// repeated line break.
		/// </summary>
		private char lastChar;
		/// <summary>
		/// States: 0 row start, 1 field start, 2 unquoted field, 3 after a closing quote, 4
		/// matching the field delimiter, 5 inside quotes, 6 quote seen inside quotes, 7 comment, 8
		/// after the escape char, 9 matching the row delimiter.
		/// </summary>
		private int state = 0;
		private bool quoted;
		private bool inComment = false;
		private bool preserveWhitespace = false;
		private bool allowComments = true;
		private bool rowEnded;
		private bool validated = false;
		/// <summary>
		/// Set while a partly matched delimiter prefix is fed back as data, so its first character
		/// is not taken as a delimiter start again.
		/// </summary>
		private bool replaying = false;
		private bool replayingRowDelimiter = false;
		private char quoteChar;
		private char escapeChar;
		public CsvWriter2(IFileCleaner writer, string field_delimiter, bool bl) : this(writer, field_delimiter, bl, (string)null) {
		}

		public CsvWriter2(IFileCleaner writer, string field_delimiter, bool bl, string row_delimiter) {
			if (StringUtil.Xh(field_delimiter)) {
				field_delimiter = ",";
			}
			FieldDelimiter = field_delimiter;
			rowDelimiter = StringUtil.Xh(row_delimiter) ? null : row_delimiter;
			output = writer;
			// bl true drops leading and trailing whitespace of unquoted fields; false keeps it.
			preserveWhitespace = !bl;
			quoteChar = '"';
			// '\0' means no escape char, so a quote inside quotes is written by doubling it
			// (states 5 and 6).
			escapeChar = '\0';
			validated = false;
			ResetState();
		}

		public bool HasEscapeChar() {
			bool z = !(escapeChar == '\0');
			return z;
		}

		public void Write(string str) {
			bool z = validated;
			if (!z) {
				ValidateDelimiters();
			}
			for (int i = 0; i < str.Length; ++i) {
				this.Process(str[i]);
			}
		}

		public void WriteChars(char[] c) {
			bool z = validated;
			if (!z) {
				ValidateDelimiters();
			}
			WriteBuffer(c, 0, c.Length);
		}

		public void WriteBuffer(char[] cbuf, int off, int len) {
			bool z = validated;
			if (!z) {
				ValidateDelimiters();
			}
			for (int i = 0; i < len; ++i) {
				Process(cbuf[off + i]);
			}
		}

		public void ResetState() {
			state = 0;
			rowEnded = false;
			ResetField();
		}

		/// <summary>
		/// A pending row is closed by feeding the row delimiter, if one is set, and then '\n'; if
		/// the parser is still inside quotes afterwards, the input ended in an open quoted field
		/// and an exception is thrown.
		/// </summary>
		public void Complete() {
			bool z = state == 0;
			if (!z) {
				z = StringUtil.Xh(rowDelimiter);
				if (!z) {
					Write(rowDelimiter);
				}
				this.Process('\n');
			}
			z = !(state == 5);
			if (!z) {
				throw new Exception("The format for the csv file is not correct.");
			}
			ResetState();
		}

		/// <summary>
		/// Runs lazily on the first write, and only when both delimiters are set. Both delimiters
		/// are recognised by their first character, with the field delimiter tested first, so a
		/// prefix relation between them would make input ambiguous and is rejected.
		/// </summary>
		private void ValidateDelimiters() {
			bool z = FieldDelimiter == null || rowDelimiter == null;
			if (!z) {
				z = !FieldDelimiter.StartsWith(rowDelimiter);
				if (!z) {
					throw new LogException("CSVParser", "Row delimiter '" + rowDelimiter + "' cannot be a prefix of field delimiter '" + FieldDelimiter + "'");
				}
				z = !rowDelimiter.StartsWith(FieldDelimiter);
				if (!z) {
					throw new LogException("CSVParser", "Field delimiter '" + FieldDelimiter + "' cannot be a prefix of row delimiter '" + rowDelimiter + "'");
				}
			}
			validated = true;
		}

		private void SetState(int fstate) {
			state = fstate;
		}

		private void ResetField() {
			buffer.C(0);
			validLength = 0;
			fieldDelimiterIndex = 0;
			rowDelimiterIndex = 0;
			quoted = false;
		}

		/// <summary>
		/// Quoted fields are emitted as collected; unquoted ones are trimmed unless whitespace is
		/// preserved.
		/// </summary>
		private void FlushField(bool wasQuoted, bool keepWhitespace) {
			bool z = ! (wasQuoted);
			if (!z) {
				EmitField(false);
			} else {
				EmitField(!keepWhitespace);
			}
		}

		/// <summary>
		/// With trim, only the first min(validLength, buffer.U()) characters are passed on, or an
		/// empty string when that is zero or less; without trim, the whole buffer is passed. The
		/// field is reset either way, even with no output.
		/// </summary>
		private void EmitField(bool trim) {
			bool z = output == null;
			if (!z) {
				string s = "";
				z = !trim;
				if (!z) {
					int n = Math.Min(this.validLength, buffer.U());
					z = n <= 0;
					if (!z) {
						s = StringUtil2.r(buffer, 0, n);
					}
				} else {
					s = buffer.ToString();
				}
				output.DeleteFile(s);
			}
			ResetField();
		}

		/// <summary>
		/// Setting rowEnded also stops '#' from opening a comment until ResetState.
		/// </summary>
		private void EndRow(char c) {
			rowEnded = true;
			bool z = output == null;
			if (!z) {
				output.Clear();
			}
			lastChar = c;
			SetState(0);
		}

		private void Process(char ch) {
			bool z;
			switch (state) {
			case 0:
				// A '\n' right after a row ended by '\r' is swallowed, so CRLF is one break, while
				// '\r\r' or '\n\n' closes an empty row.
				z = ! (lastChar == '\r' && ch == '\n');
				if (!z) {
					break;
				}
				z = ! (lastChar == '\r' && ch == '\r');
				if (!z) {
					EndRow(ch);
					break;
				}
				z = ! (lastChar == '\n' && ch == '\n');
				if (!z) {
					EndRow(ch);
					break;
				}
				// '#' opens a comment only at a row start and only while rowEnded is false; any
				// other character is reprocessed as the start of a field.
				z = !allowComments || rowEnded || !(ch == '#');
				if (!z) {
					SetState(7);
				} else {
					SetState(1);
					Process(ch);
				}
				break;
			case 1:
				z = replaying || ch != FieldDelimiter[0];
				if (!z) {
					SetState(4);
					fieldDelimiterIndex = 1;
				} else {
					z = replayingRowDelimiter || !IsRowDelimiterStart(ch);
					if (!z) {
						SetState(9);
						Process(ch);
					} else {
						// When whitespace is preserved, a leading space starts an unquoted field;
						// otherwise leading whitespace is skipped, so a quote after spaces still
						// opens a quoted field.
						z = !preserveWhitespace || !IsWhiteSpace(ch);
						if (!z) {
							quoted = false;
							SetState(2);
							Process(ch);
						} else {
							z = !IsWhiteSpace(ch);
							if (!z) {
								break;
							}
							z = !HasQuoteChar() || ch != quoteChar;
							if (!z) {
								quoted = true;
								SetState(5);
							} else {
								SetState(2);
								Process(ch);
							}
						}
					}
				}
				break;
			case 2:
				z = replaying || ch != FieldDelimiter[0];
				if (!z) {
					SetState(4);
					fieldDelimiterIndex = 1;
				} else {
					z = replayingRowDelimiter || !IsRowDelimiterStart(ch);
					if (!z) {
						SetState(9);
						Process(ch);
					} else {
						buffer.Ym(ch);
						z = IsWhiteSpace(ch);
						if (!z) {
							validLength = buffer.U();
						}
					}
				}
				break;
			case 5:
				// With an escape char, the escape goes to state 8 and a quote closes the field;
				// without one, a quote goes to state 6 to see whether it is doubled.
				z = !HasEscapeChar();
				if (!z) {
					z = ch != escapeChar;
					if (!z) {
						SetState(8);
					} else {
						z = ch != quoteChar;
						if (!z) {
							quoted = true;
							SetState(3);
						} else {
							buffer.Ym(ch);
						}
					}
				} else {
					z = ch != quoteChar;
					if (!z) {
						SetState(6);
					} else {
						buffer.Ym(ch);
					}
				}
				break;
			case 6:
				// Example: for input "a""b" the doubled quote adds one '"', and the last quote
				// closes the field, giving a"b.
				z = ch != quoteChar;
				if (!z) {
					buffer.Ym(ch);
					SetState(5);
				} else {
					quoted = true;
					SetState(3);
					Process(ch);
				}
				break;
			case 8:
				// An escaped quote is kept alone; any other escaped character keeps the escape
				// char in front of it.
				z = ch == quoteChar;
				if (!z) {
					buffer.Ym(escapeChar);
				}
				buffer.Ym(ch);
				SetState(5);
				break;
			case 3:
				// After a closing quote, only a delimiter start matters and other characters are
				// dropped, so "ab"x, yields ab.
				z = ch != FieldDelimiter[0];
				if (!z) {
					SetState(4);
					fieldDelimiterIndex = 1;
				} else {
					z = !IsRowDelimiterStart(ch);
					if (!z) {
						SetState(9);
						Process(ch);
					}
				}
				break;
			case 4:
				// A full match is acted on only when the next character arrives, which is then
				// reprocessed as the start of the new field. Example with delimiter '||' and input
				// a|b: '|' enters here with index 1, 'b' mismatches, so '|' is replayed into the
				// field and 'b' follows, giving a|b.
				z = fieldDelimiterIndex < FieldDelimiter.Length;
				if (!z) {
					FlushField(quoted, preserveWhitespace);
					SetState(1);
					Process(ch);
					replaying = false;
				} else {
					z = ch != FieldDelimiter[fieldDelimiterIndex];
					if (!z) {
						fieldDelimiterIndex++;
					} else {
						int n = fieldDelimiterIndex;
						fieldDelimiterIndex = 0;
						replaying = true;
						SetState(2);
						for (int k = 0; k < n; ++k) {
							Process(FieldDelimiter[k]);
							replaying = false;
						}
						Process(ch);
					}
				}
				break;
			case 7:
				// Comment text is ignored until a row delimiter starts; FinishRow then discards
				// the row instead of emitting it.
				inComment = true;
				z = !IsRowDelimiterStart(ch);
				if (!z) {
					SetState(9);
					Process(ch);
				}
				break;
			case 9:
				lastChar = ch;
				z = StringUtil.Xh(rowDelimiter) || rowDelimiter.Length == 1;
				if (!z) {
					z = rowDelimiterIndex <= rowDelimiter.Length;
					if (!z) {
						FinishRow(ch);
						lastChar = '\0';
						Process(ch);
					}
					// A multi-character row delimiter is matched one character at a time. On a
					// full match the row ends and lastChar is cleared, so the CRLF handling of
					// state 0 does not apply. On a mismatch the matched prefix is replayed as
					// field data.
					z = rowDelimiter[rowDelimiterIndex] != ch;
					if (!z) {
						rowDelimiterIndex++;
						z = rowDelimiterIndex != rowDelimiter.Length;
						if (!z) {
							FinishRow(ch);
							lastChar = '\0';
						}
					} else {
						int count = rowDelimiterIndex;
						rowDelimiterIndex = 0;
						replayingRowDelimiter = true;
						replaying = true;
						inComment = false;
						SetState(2);
						for (int k = 0; k < count; ++k) {
							Process(rowDelimiter[k]);
							replayingRowDelimiter = false;
							replaying = false;
						}
						Process(ch);
					}
				} else {
					FinishRow(ch);
				}
				break;
			}
		}

		/// <summary>
		/// Inside a comment the collected text is discarded and nothing reaches the output;
		/// otherwise the pending field is flushed before the row end.
		/// </summary>
		private void FinishRow(char ch) {
			bool z = inComment;
			if (!z) {
				FlushField(quoted, preserveWhitespace);
				EndRow(ch);
			} else {
				ResetField();
			}
			SetState(0);
			inComment = false;
			replaying = false;
		}

		private bool HasQuoteChar() {
			bool z = !(quoteChar == '\0');
			return z;
		}

		private bool IsRowDelimiterStart(char ch) {
			bool z;
			// Without a custom row delimiter, either '\r' or '\n' starts a row break.
			bool isDefault = rowDelimiter == null;
			if (!isDefault) {
				z = ch == rowDelimiter[0];
			} else {
				z = ch == '\r' || ch == '\n';
			}
			return z;
		}

		private bool IsWhiteSpace(char ch) {
			bool z = Char.IsWhiteSpace(ch);
			return z;
		}

		public void OnCharacters(char[] chars, int offset, int length) {
			WriteBuffer(chars, offset, length);
		}
	}
}
