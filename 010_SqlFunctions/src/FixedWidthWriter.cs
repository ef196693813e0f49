/*
 * Cuts a character stream into columns of the sizes in widths, passing each column to
 * output.DeleteFile and each row end to output.Clear. WriteChars and WriteBuffer feed Process one
 * character at a time, keeping buffer and columnIndex between calls; Complete flushes the last
 * column and row after the final write.
 */
namespace SqlFunctions {
	internal class FixedWidthWriter : ITextSink {
		private int[] widths;
		private int columnIndex;
		private SqlTextBuilder buffer;
		private bool rowEnded;
		private IFileCleaner output;
		public void WriteChars(char[] chars) {
			WriteBuffer(chars, 0, chars.Length);
		}

		public void WriteBuffer(char[] chars, int offset, int length) {
			for (int i = offset; i < offset + length; ++i) {
				Process(chars[i]);
			}
		}

		public void ResetState() {
			buffer.C(0);
			columnIndex = 0;
			rowEnded = false;
		}

		public void Complete() {
			bool z = buffer.U() <= 0;
			if (!z) {
				EmitColumn();
			}
			z = rowEnded;
			if (!z) {
				EndRow();
			}
		}

		private void EmitColumn() {
			output.DeleteFile(buffer.ToString());
			buffer.C(0);
			columnIndex++;
		}

		private void EmitEmpty() {
			output.DeleteFile(null);
			columnIndex++;
		}

		private void EndRow() {
			output.Clear();
			columnIndex = 0;
			rowEnded = true;
		}

		private void Process(char a) {
			// A '\r' or '\n' ends a row only once, so CRLF or blank lines give a single row end;
			// characters beyond the last column are dropped.
			bool z = a != '\n' && a != '\r';
			if (!z) {
				z = rowEnded;
				if (!z) {
					z = columnIndex >= widths.Length;
					if (!z) {
						EmitColumn();
					}
					EndRow();
				}
			} else {
				z = columnIndex >= widths.Length;
				if (!z) {
					rowEnded = false;
					// A zero-width column is emitted as null and the character goes to the next
					// column; e.g. widths {0,2} with 'x' sends null, then 'x' starts column 1.
					z = widths[columnIndex] != 0;
					if (!z) {
						EmitEmpty();
						z = columnIndex >= widths.Length;
						if (!z) {
							buffer.Ym(a);
						}
					} else {
						z = buffer.U() >= widths[columnIndex];
						if (!z) {
							buffer.Ym(a);
						} else {
							EmitColumn();
							z = columnIndex >= widths.Length;
							if (!z) {
								buffer.Ym(a);
							}
						}
					}
				}
			}
		}
	}
}
