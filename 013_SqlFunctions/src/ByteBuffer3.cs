namespace SqlFunctions {
	internal sealed class ByteBuffer3 {
		private ByteBuffer2 buffer;

		public ByteBuffer3() {
			buffer = new ByteBuffer2();
		}

		// Append a byte array to the buffer.
		//
		// Returns a status code (always 0)
		public int AppendAll(byte[] data) {
			int result;
			// A null array appends nothing and still returns 0.
			if (data != null) {
				buffer.K(data);
			}
			result = 0;
			return result;
		}

		// Append the first bytes of an array to the buffer.
		//
		// Returns a status code (always 0)
		public int AppendCount(byte[] data, int count) {
			int result;
			// A zero or negative count appends nothing.
			if (count > 0) {
				buffer.A(data, 0, count);
			}
			result = 0;
			return result;
		}

		// Replace the buffered data, or clear the buffer when none is given.
		//
		// Returns a status code (always 0)
		public int SetContent(byte[] data) {
			int result;
			if (data == null) {
				result = Clear();
				return result;
			}
			buffer.t(data);
			result = 0;
			return result;
		}

		// Replace the buffered data with a limited part of an array, or clear
		// the buffer when none is given.
		//
		// Returns a status code (always 0)
		public int SetContentLimit(byte[] data, int limit) {
			int result;
			if (data == null) {
				result = Clear();
				return result;
			}
			// A negative limit leaves the current contents unchanged, unlike a null array, which
			// clears them.
			if (limit >= 0) {
				buffer.g(data, limit);
			}
			result = 0;
			return result;
		}

		// Append a single byte to the buffer.
		//
		// Returns a status code (always 0)
		public int AppendByte(byte value) {
			buffer.W(value);
			int result = 0;
			return result;
		}

		// Check whether the buffered contents are equivalent to a given string.
		public bool ContentEquals(string text) {
			bool result;
			// A null string counts as empty, so an empty buffer is reported equal to null.
			if (text == null) {
				text = "";
			}
			result = GetText().Equals(text);
			return result;
		}

		// Convert the buffered data to a string.
		public string GetText() {
			string text = StringUtil.fn(buffer.c());
			return text;
		}

		// Get the buffered data.
		public byte[] GetBytes() {
			byte[] bytes = buffer.c();
			return bytes;
		}

		// Clear the buffer.
		//
		// Returns a status code (always 0)
		public int Clear() {
			buffer.U();
			int result = 0;
			return result;
		}

		// Get the byte width of the buffer.
		public int Length() {
			int length = buffer.h();
			return length;
		}

		// Obtain the buffered data from a position.
		//
		// Returns null if the position is out of range.
		public byte[] GetSegment(int index) {
			byte[] result;
			// An index equal to Length() is out of range, so an empty buffer always yields null.
			if (index < 0 || index >= Length())
			{
				result = null;
				return result;
			}
			result = buffer.AX(index);
			return result;
		}

		// Obtain a byte from the buffer as a character.
		//
		// Returns the buffer char requested, or NULL char if past the end.
		public char GetCharAt(int index) {
			char result;
			// Any index at or past the end yields '\0' rather than throwing.
			if (index >= buffer.h())
			{
				result = '\0';
				return result;
			}
			// Each byte becomes the char with the same code, so values 0 to 255 map one to one.
			result = (char)buffer.AA(index);
			return result;
		}

		// Keep only the buffered data from a position onward.
		//
		// Returns a status code (always 0)
		public int KeepFrom(int index) {
			// Clamping to the length keeps everything from the end onward, which leaves the buffer
			// empty.
			if (index > buffer.h())
			{
				index = buffer.h();
			}
			buffer.t(buffer.AX(index));
			int result = 0;
			return result;
		}

		public override bool Equals(object other) {
			bool result;
			// A string argument compares by text content; anything else, including a null
			// reference, falls back to reference equality.
			if (other is string)
			{
				result = ContentEquals((string)other);
				return result;
			}
			result = base.Equals(other);
			return result;
		}

		public override int GetHashCode() {
			int hash = base.GetHashCode();
			return hash;
		}
	}
}
