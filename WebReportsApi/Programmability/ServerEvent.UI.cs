using System.Reflection;

namespace WebReports.Api.Programmability
{
    /// <summary>A configured server event: a static method run at one of the ServerEventType points.</summary>
    public partial class ServerEvent
    {
        public ServerEventType EventType;
        public MethodInfo Method;

        public object Execute(object[] args)
        {
            return Method.Invoke(null, args);
        }
    }
}
