using System;

namespace WebReports.Ajax
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class AjaxMethodAttribute : Attribute
    {
        private AjaxSessionStateRequirement sessionStateRequirement;
        private bool useAsyncHttpHandler;
        private bool isAdminOnly;

        public AjaxMethodAttribute(AjaxSessionStateRequirement sessionStateRequirement, bool useAsyncHttpHandler = false, bool isAdminOnly = false)
        {
            this.sessionStateRequirement = sessionStateRequirement;
            this.isAdminOnly = isAdminOnly;
            this.useAsyncHttpHandler = useAsyncHttpHandler;
        }

        internal AjaxSessionStateRequirement SessionStateRequirement { get { return this.sessionStateRequirement; } }
        internal bool UseAsyncHttpHandler { get { return this.useAsyncHttpHandler; } }
        internal bool IsAdminOnly { get { return this.isAdminOnly; } }
    }
}
