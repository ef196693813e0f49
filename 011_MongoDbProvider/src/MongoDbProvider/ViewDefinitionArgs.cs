namespace MongoDbProvider
{
    /// <summary>
    /// Carries the view name and SQL text to the worker and its outcome back. The instance starts
    /// out not succeeded with an empty error message.
    /// </summary>
    internal class ViewDefinitionArgs : System.EventArgs
    {
        private string m_name;
        private string m_sqlText;
        private bool m_succeeded;
        private string m_errorMessage;

        /// <summary>
        /// Constructs a default instance.
        /// </summary>
        internal ViewDefinitionArgs(
                     string name,
                     string sqlText)
        {
            this.m_name = name;
            this.m_sqlText = sqlText;
            this.m_succeeded = false;
            this.m_errorMessage = "";
        }

        /// <summary>
        /// Indicates whether perform succeeded.
        /// </summary>
        /// <returns>True if passed, false otherwise.</returns>
        public bool IsSucceeded()
        {
            bool result = this.m_succeeded;
            return result;
        }

        /// <summary>
        /// Get the exception text if any.
        /// </summary>
        /// <returns>The exception text or an empty string.</returns>
        public string GetErrorMessage()
        {
            // Never returns null, so callers can format the result directly.
            string result = (this.m_errorMessage == null) ? "" : this.m_errorMessage;
            return result;
        }
    }
}
