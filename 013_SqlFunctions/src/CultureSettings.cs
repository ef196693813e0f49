/*
 * Holds a label and two cultures, each with a fallback. When no culture is set, GetCulture returns
 * the current culture and GetFormatCulture returns the invariant culture. Passing null to either
 * setter brings its fallback back.
 */
using System;
using EvdeFen.Sql;
using System.Globalization;

namespace SqlFunctions
{
    internal class CultureSettings
    {
        private string label = null;
        private Type entityType;
        private Type viewType;
        private CultureInfo culture = null;
        private CultureInfo formatCulture = null;

        public string GetLabel()
        {
            string result = label;
            return result;
        }

        public void SetLabel(string value)
        {
            label = value;
        }

        public Type GetEntityType()
        {
            return entityType;
        }

        public Type GetViewType()
        {
            return viewType;
        }

        /// <summary>
        /// This is read on every call, so it follows changes to the current culture until a culture
        /// is set explicitly.
        /// </summary>
        public CultureInfo GetCulture()
        {
            CultureInfo result;
            if (culture == null)
            {
                result = CultureInfo.CurrentCulture;
            }
            else
            {
                result = culture;
            }
            return result;
        }

        public void SetCulture(CultureInfo value)
        {
            culture = value;
        }

        /// <summary>
        /// The invariant default gives formatting that does not change with the machine's regional
        /// settings.
        /// </summary>
        public CultureInfo GetFormatCulture()
        {
            CultureInfo result;
            if (formatCulture == null)
            {
                result = CultureInfo.InvariantCulture;
            }
            else
            {
                result = formatCulture;
            }
            return result;
        }

        public void SetFormatCulture(CultureInfo value)
        {
            formatCulture = value;
        }
    }
}
