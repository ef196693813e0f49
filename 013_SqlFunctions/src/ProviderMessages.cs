/*
 * Supplies message text for provider errors and log entries through the Localizer, using one
 * shared instance. Localize looks a key up in a table only for the Japanese culture and otherwise
 * returns the key itself. Format and CreateException pass the shared Instance to Localizer, so
 * every message goes through Localize. Each value in the table matches its key except the
 * connection-not-opened entry, which capitalizes Connection, so for the other keys the text is the
 * same under any culture.
 */
using System;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// This class is used to localize the message into locale based on the message key
    /// </summary>
    internal class ProviderMessages : ITextTransform
    {
        /// <summary>
        /// Keyed by the English message pattern; each value is the text returned for that pattern
        /// under the Japanese culture, with its placeholders kept.
        /// </summary>
        private TypedHashtable<string, string> messages = null;

        protected internal ProviderMessages()
        {
            messages = new TypedHashtable<string, string>();
            // Keys must equal the exact patterns that callers pass, so a pattern that differs in
            // any character, including case or punctuation, falls back to the key text.
            messages.SetItem("The \'{0}\' connection is not opened", "The \'{0}\' Connection is not opened");
            messages.SetItem("The IDataConnection must be set.", "The IDataConnection must be set.");
            messages.SetItem("The \'{0}\' connection open failed: {1}", "The \'{0}\' connection open failed: {1}");
            messages.SetItem("The \'{0}\' data type is not supported.", "The \'{0}\' data type is not supported.");
            messages.SetItem("The query string is empty.", "The query string is empty.");
            messages.SetItem("The merge operation is not supported in {0} data base.", "The merge operation is not supported in {0} data base.");
            messages.SetItem("The drop table operation is not supported in {0} data base.", "The drop table operation is not supported in {0} data base.");
            messages.SetItem("The create temp table operation is not supported in {0} data base.", "The create temp table operation is not supported in {0} data base.");
            messages.SetItem("\'{0}\' operation is not supported in \'{1}\' database.", "\'{0}\' operation is not supported in \'{1}\' database.");
            messages.SetItem("Failed to create the temp table \'{0}\'. Error message: [{1}].", "Failed to create the temp table \'{0}\'. Error message: [{1}].");
            messages.SetItem("Failed to merge temp table \'{0}\' to table \'{1}\'. Error message: [{2}].", "Failed to merge temp table \'{0}\' to table \'{1}\'. Error message: [{2}].");
            messages.SetItem("Executed query: DROP TABLE [{0}].", "Executed query: DROP TABLE [{0}].");
            messages.SetItem("Failed to drop table [{0}]. Error message: [{1}].", "Failed to drop table [{0}]. Error message: [{1}].");
            messages.SetItem("The value [{0}] for column [{1}] is not suitable for type: [{2}].", "The value [{0}] for column [{1}] is not suitable for type: [{2}].");
            messages.SetItem("Prepared Parameters: {0}.", "Prepared Parameters: {0}.");
            messages.SetItem("[Parameter Column:{0}, DataType:{1}, Value:{2}]", "[Parameter Column:{0}, DataType:{1}, Value:{2}]");
            messages.SetItem("Started transaction", "Started transaction");
            messages.SetItem("Ended transaction", "Ended transaction");
            messages.SetItem("Executing merge from [{0}] to [{1}]", "Executing merge from [{0}] to [{1}]");
            messages.SetItem("Cache server or cache driver does not support batch operations. Using single statements.", "Cache server or cache driver does not support batch operations. Using single statements.");
            messages.SetItem("Column name \'{0}\' does not match the name \'{1}\' found in the cache.", "Column name \'{0}\' does not match the name \'{1}\' found in the cache.");
            messages.SetItem("Column {0} datatype \'{1}\' does not match the datatype found in the cache.", "Column {0} datatype \'{1}\' does not match the datatype found in the cache.");
            messages.SetItem("Column {0} size ({1}) does not match the column size found in the cache ({2}).", "Column {0} size ({1}) does not match the column size found in the cache ({2}).");
            messages.SetItem("Data time [{0}] does not fall within the expected range.", "Data time [{0}] does not fall within the expected range.");
            messages.SetItem("The data type {0} is not supported in DDL statement.", "The data type {0} is not supported in DDL statement.");
            messages.SetItem("Drop Table is not supported in Provider Access. Please use the With Truncate option instead or drop the table from the database.", "Drop Table is not supported in Provider Access. Please use the With Truncate option instead or drop the table from the database.");
            messages.SetItem("The '{0}' system table does not support.", "The \'{0}\' system table does not support.");
            messages.SetItem("The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", "The \'{0}\' metadata query does not support. Such as SELECT * FROM sys_datatypes.");
        }

        /// <summary>
        /// locale must not be null, because Equals is called on it. Under the Japanese culture, a
        /// missing or empty table entry also falls back to the key, so unknown messages are still
        /// shown, just untranslated.
        /// </summary>
        public string Localize(String locale, String key)
        {
            String message = key;
            if (locale.Equals(Localizer.JapaneseCulture))
            {
                string localized = messages.GetItem(key);

                if (!Utilities.IsNullOrEmpty(localized))
                {
                    message = localized;
                }
            }

            return message;
        }

        /// <summary>
        /// Localizer localizes the pattern and substitutes args into it, with this class as the
        /// transform.
        /// </summary>
        public static String Format(string pattern, params object[] args)
        {
            return Localizer.Localize(ProviderMessages.Instance, pattern, args);
        }

        /// <summary>
        /// Builds a DetailedException whose component name has DataAccess appended; for example,
        /// component "Sql" gives "SqlDataAccess".
        /// </summary>
        public static DetailedException CreateException(String component, String key, params object[] args)
        {
            return Localizer.CreateMessage(ProviderMessages.Instance, ProviderMessages.GetComponentName(component), key, args);
        }

        private static String GetComponentName(String component)
        {
            return component + "DataAccess";
        }

        /// <summary>
        /// Created when the class is first used; Format and CreateException both depend on it, so
        /// all callers share one message table.
        /// </summary>
        public static ProviderMessages Instance = new ProviderMessages();
    }
}
