namespace MongoDbProvider {
    /// <summary>
    /// IResettable implementation that holds the session used to execute
    /// some SQL statement.
    /// </summary>
    internal class SessionHolder : IResettable {
        
        public void ClearTokens() {
            // Releasing a session that is already null is a no-op, so repeated resets are
            // harmless.
            bool isEmpty = ActiveSession == null;
            if (!isEmpty) {
                ActiveSession.ls();
                // Cleared after release so a second reset never releases the same session twice.
                ActiveSession = null;
            }
        }
        public Session ActiveSession = null;
        public SessionHolder() {
        }
    }
}
