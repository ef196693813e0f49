/*
 * Loads the dialog's display strings from the resource set named "DefineNewViewForm" in this
 * assembly into static fields when the type is first initialized. The designer code and the nested
 * progress dialog read these fields instead of calling the resource manager themselves.
 */
namespace MongoDbProvider
{
    using ResourceManager = System.Resources.ResourceManager;

    internal partial class DefineViewForm : global::System.Windows.Forms.Form
    {
        /// <summary>
        /// Each key names one entry in that resource set. GetString returns null for a key the set
        /// lacks, so the matching field below would then be null.
        /// </summary>
        private const string KEY_NAME_TEXT = "LABEL_NAME.Text";
        private const string KEY_SQL_TEXT = "LABEL_SQL_TEXT.Text";
        private const string KEY_TITLE = "INFO_TITLE.Text";
        private const string KEY_OK = "BTN_OK.Text";
        private const string KEY_CANCEL = "BTN_CANCEL.Text";
        private const string KEY_ERROR_TITLE = "ERR_TITLE.Text";
        private const string KEY_ERROR_PARAMETER_REQUIRED = "ERR_PARAMETER_REQUIRED.Text";
        private const string KEY_WAITING = "INFO_WAITING.Text";
        private const string KEY_FINISHED = "INFO_FINISHED.Text";
        private const string KEY_ABORTING = "INFO_ABORTING.Text";
        private const string KEY_UNKNOWN_ERROR = "INFO_UNKNOWN_ERROR.Text";

        /// <summary>
        /// Has no initializer and is created on first use by GetResourceManager, which the static
        /// string initializers below call.
        /// </summary>
        private static ResourceManager s_resourceManager;

        internal static ResourceManager GetResourceManager()
        {
            // Because creation is lazy, the string initializers work no matter where this field
            // sits in the declaration order.
            if (s_resourceManager == null)
            {
                s_resourceManager = new global::System.Resources.ResourceManager("DefineNewViewForm", typeof(DefineViewForm).Assembly);
            }
            return s_resourceManager;
        }

        private static string s_nameText = GetResourceManager().GetString(KEY_NAME_TEXT);
        private static string s_sqlText = GetResourceManager().GetString(KEY_SQL_TEXT);
        private static string s_title = GetResourceManager().GetString(KEY_TITLE);
        private static string s_okString = GetResourceManager().GetString(KEY_OK);
        private static string s_cancelString = GetResourceManager().GetString(KEY_CANCEL);
        private static string s_errorTitle = GetResourceManager().GetString(KEY_ERROR_TITLE);
        private static string s_errorParameterRequired = GetResourceManager().GetString(KEY_ERROR_PARAMETER_REQUIRED);
        private static string s_waitingTitle = GetResourceManager().GetString(KEY_WAITING);
        private static string s_finishedTitle = GetResourceManager().GetString(KEY_FINISHED);
        private static string s_abortTitle = GetResourceManager().GetString(KEY_ABORTING);
        /// <summary>
        /// Static initializers run in textual order, so s_waitingTitle is already loaded here.
        /// Moving this line above it would copy null.
        /// </summary>
        private static string s_initialTitle = s_waitingTitle;
        private static string s_unknownErrorString = GetResourceManager().GetString(KEY_UNKNOWN_ERROR);
    }
}
