using System;

namespace SqlFunctions {

/**
 * StringList holds an ordered collection of strings.
 * Strings are appended with RemoveItem or Truncate and read back with
 * GetItemText, GetCount and ToArray.
 */
internal sealed class StringList {

   /**
    * StringList Constructor.
    */
   public StringList() {
   }

   /**
    * GetItemText returns the string value at a given index.
    * @param    index index of the string value that is returned.
    * @return   The string value requested, or "" if the index is out of
    *           range or the value is null.
    */
   public string GetItemText(int index) {
      // Indexes outside 0 to count-1 fall through to the empty result instead of throwing, so
      // callers can probe past the end.
      if (index >= 0 && index < items.p()) {
         // A null entry also yields "", so a stored null and an out-of-range index look the same
         // to callers.
         if (items.W(index) != null) {
            return items.W(index).ToString();
         }
         else {
            return "";
         }
      }

      return "";
   }

   /**
    * Appends a string to the end of the list.
    * @param value the string added to the list.
    * @return a zero.
    */
   public int RemoveItem(string value) {
      // Despite the name, this appends; nothing is removed and the return value is always 0.
      items.Q(value);
      return 0;
   }

   /**
    * Appends at most the given number of leading characters of a string
    * to the end of the list.
    * @param value the string added to the list.
    * @param count the number of characters to be added.
    * @return a zero.
    */
   public int Truncate(string value, int count) {
      // The count is clamped to the string length, so asking for 10 characters of "abc" appends
      // "abc". A null value throws here.
      if (count > value.Length) {
         count = value.Length;
      }

	  items.Q(StringUtil.iL(value, 0, count));
      return 0;
   }

   /**
    * Appends text to the last string of the list.
    * @param text the text to append.
    * @return a zero.
    */
   public int AppendText(string text) {
      int last;
      // With an empty list this is -1, so the list must hold at least one string before text is
      // appended.
      last = items.p() - 1;
      string combined;
      combined = (string) items.W(last);
      // A null last entry concatenates as "", so the result is just the appended text.
      combined = combined + text;
      items.f(combined, last);
      return 0;
   }

   /**
    * Replaces the string at the given index.
    * @param index the index of the string to be set.
    * @param value the string that is set at the index.
    * @return a zero.
    */
   public int SetItem(int index, string value) {
      items.f(value, index);
      return 0;
   }

   /**
    * GetCount returns the total number of elements.
    * @return the number of elements in the list.
    */
   public int GetCount() {
      return items.p();
   }

   /**
    * ClearAll removes all elements from the list.
    */
   public void ClearAll() {
      // The argument 0 is passed to the list's own clearing call; the list is emptied, not reset
      // to a given size.
      items.I(0);
   }

   /**
    * IndexOfItem returns the index of the value specified.
    * @param value the string to look for.
    * @return the index of the string, or -1 if it is not in the list.
    */
   public int IndexOfItem(string value) {
      return items.IndexOf(value);
   }

   /**
    * Removes the element at the given index. Invalid indexes are ignored.
    * @param index the index of the string which should be removed.
    * @return a zero.
    */
   public int RemoveAt(int index) {
      // Out-of-range indexes are ignored rather than throwing, matching GetItemText.
      if ((index >= 0) && (index < items.p())) {
         items.O(index);
      }

      return 0;
   }

    /**
    * returns the array values
    * @return the strings of the list as an array
    */
    public string[] ToArray() {
        // The typed copy needs every stored element to be a string or null.
        string[] strarr = (string[])items.ToArray(typeof(string));
        return strarr;
    }

   /**
    * toString returns the string values contained
    *  within the string list.
    * @return the string value of a string list
    */
   public override string ToString() {
      System.Text.StringBuilder bld;
      bld = new System.Text.StringBuilder("[");

      // Produces "[a,b,c]" with no spaces, and "[]" for an empty list. A null entry throws here,
      // unlike GetItemText.
      if (items.p() > 0) {
         bld.Append(items.W(0).ToString());
         int i;

         for (i = 1; i < items.p(); i++) {
            bld.Append(",");
            bld.Append(items.W(i).ToString());
         }
      }

      bld.Append("]");
      string s = bld.ToString();
      return s;
   }

   private AttributeList items = new AttributeList();
}
}
