/*
 * Marks a method as callable through the AJAX handler and sets how it is served: which session
 * access it gets, whether it runs on the async handler, and whether only admins may call it.
 */
using System;

namespace WebReports.Ajax
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class AjaxMethodAttribute : Attribute
    {
        /// <summary>
        /// Read-write is the default, so a method marked through the parameterless constructor gets
        /// the exclusive session lock.
        /// </summary>
        public AjaxSessionStateRequirement sessionStateRequirement = AjaxSessionStateRequirement.ReadWrite;
        private bool useAsyncHttpHandler;
        private bool isAdminOnly;

        public AjaxMethodAttribute()
        {
        }

        public AjaxMethodAttribute(AjaxSessionStateRequirement sessionStateRequirement, bool useAsyncHttpHandler = false, bool isAdminOnly = false,
            bool fudgeRequest = false, bool isSessionRequired = false, bool autoHandleError = true, bool pageInfoRequired = false)
        {
            this.sessionStateRequirement = sessionStateRequirement;
            this.isAdminOnly = isAdminOnly;
            this.useAsyncHttpHandler = useAsyncHttpHandler;
        }

        public bool GenerateOnError { get; set; }

        internal AjaxSessionStateRequirement SessionStateRequirement { get { return this.sessionStateRequirement; } }
        internal bool UseAsyncHttpHandler { get { return this.useAsyncHttpHandler; } }
        internal bool IsAdminOnly { get { return this.isAdminOnly; } }
    }
}
