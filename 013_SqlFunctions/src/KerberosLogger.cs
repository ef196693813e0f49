namespace SqlFunctions {
    /* Forwards Kerberos handshake messages to the request log. */
    internal sealed class KerberosLogger: SoapBuilder {
        /* Fields. */
        private HttpRequestEngine engine = null;

        /* Constructor. */
        public KerberosLogger(object first, object second, HttpRequestEngine requestEngine) : base(first, second) {
            engine = requestEngine;
        }

        /* Methods. */
        /* Log a Kerberos message at the given level. */
        public override void LogMessage(int level, string message, string source) {
            if (engine != null) {
                engine.LogAt(level, "[Kerberos] " + message, "Kerberos");
            }
        }

        /* Log the direction and description of a Kerberos message. */
        public override void LogFrame(int direction, string description) {
            if (engine != null) {
                engine.LogAt(3, "[Kerberos] Direction: " + direction + ", Description: " + description, "Kerberos");
            }
        }
    }
}
