/*
 * Supplies baseline date and time parts for subclasses to override: every numeric part is zero,
 * the offset is TimeSpan.MinValue and formatting yields null.
 */
using System;
using System.Globalization;

namespace SqlFunctions
{
    internal class DefaultValues
    {
        /// <summary>
        /// Only code in this assembly or in derived classes can create an instance.
        /// </summary>
        protected internal DefaultValues()
        {
        }

        public virtual int Year()
        {
            int result = 0;
            return result;
        }

        public virtual int Month()
        {
            int result = 0;
            return result;
        }

        public virtual int Day()
        {
            int result = 0;
            return result;
        }

        public virtual int Hour()
        {
            int result = 0;
            return result;
        }

        public virtual int Minute()
        {
            int result = 0;
            return result;
        }

        public virtual long Ticks()
        {
            long result = 0L;
            return result;
        }

        public virtual System.TimeSpan Offset()
        {
            // MinValue keeps this default distinct from a real zero offset.
            System.TimeSpan result = System.TimeSpan.MinValue;
            return result;
        }

        public virtual string FormatValue( string format, System.Globalization.CultureInfo culture )
        {
            string result = null;
            return result;
        }
    }
}
