namespace SqlFunctions
{
    internal sealed class KerberosLogger : KerberosAuth
    {
        private HttpClient client = null;

        public KerberosLogger(object context, object credentials, HttpClient client) : base(context, credentials)
        {
            this.client = client;
        }

        public override void Write(int level, string message, string category)
        {
            bool detached = this.client == null;
            if (!detached)
            {
                this.client.F(level, "[Kerberos] "+ message, "Kerberos");
            }
        }

        public override void LogDirection(int direction, string description)
        {
            bool detached = this.client == null;
            if (!detached)
            {
                HttpClient target = this.client;
                int level = 3;
                object[] parts = new object[4];
                parts[0] = "[Kerberos] Direction: ";
                parts[1] = direction;
                parts[2] = ", Description: ";
                parts[3] = description;
                target.F(level, string.Concat(parts), "Kerberos");
            }
        }

        public void Detach()
        {
            this.client = null;
        }
    }
}
