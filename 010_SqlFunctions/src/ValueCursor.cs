using System;

namespace SqlFunctions
{
    /// <summary>
    /// Reads a flat table as rows of 15 values; the cursor starts one row before the beginning, so
    /// the first Advance moves it to 0.
    /// </summary>
    internal class ValueCursor
    {
        private string[] values;

        private int position;

        public ValueCursor(INameProvider connStr)
        {
            values = connStr.GetPropertyTable();
            position = -15;
        }

        public bool Advance()
        {
            if (values == null)
            {
                return false;
            }
            int totalToSkip = 15;
            int newCursorPos = position + totalToSkip;
            // A final row with fewer than 15 values is never reached.
            if (newCursorPos >= values.Length)
            {
                return false;
            }
            position = newCursorPos;
            return true;
        }

        public bool ReadFlag()
        {
            try
            {
                // Index 8 of each row is read as a boolean flag, and an absent or unparsable value
                // counts as true.
                return StringUtil.su(this.GetValue(8), true);
            }
            catch (Exception)
            {
                return true;
            }
        }

        public string GetValue(int index)
        {
            // Out-of-range indexes return null instead of throwing.
            if ((-1 < index && index < 15))
            {
                return this.values[position + index];
            }

            return null;
        }
    }
}
