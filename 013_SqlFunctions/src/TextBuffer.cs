namespace SqlFunctions {
/**
 * TextBuffer holds a string that can be read, replaced and reset.
 */
internal sealed class TextBuffer {

   /// <summary>
   /// Starts empty, and SetText never stores null, so GetText never returns null.
   /// </summary>
   private string text = "";

   /**
    * Returns the current length of the text.
    * @return value returns an int, The current length of the text.
    */
   public int GetLength() {
      return (int)this.text.Length;
   }

   /**
    * Resets the text to an empty string.
    * @return value returns an int, which is always 0.
    */
   public int Reset() {
      this.text = "";
      return 0;
   }

   /**
    * Function returns the value of the internal buffer object.
    * @return The internal buffer object instance.
    */
   public string GetText() {
      return this.text;
   }

   /**
    * overwrites the contents of the internal buffer object.
    * if value is null, the value of the internal buffer
    * object is set to nothing.
    * @param value The string that is to be the contents of the
    * internal string buffer.
    * @return integer value that is always 0.
    */
   public int SetText(string value) {
      // Null is stored as "", so GetLength is always safe to call.
      this.text = (value == null) ? "" : value;
      return 0;
   }
}
}
