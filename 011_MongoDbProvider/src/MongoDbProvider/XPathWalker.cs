/*
 * Extends the transfer base with XPath-style reads over a response document held in the Active
 * navigator handle. ProcessResponse loads each non-empty response into Active. ApplyOption maps
 * named options such as XPath, XText and XChildCount onto Active's path and value reads, and
 * passes any other name to the base class. The typed helpers parse the text at the current path,
 * and ReadFileInto reads another path and then moves back.
 */
namespace MongoDbProvider {
    using System;

    internal abstract class XPathWalker : HttpTransferBase {
        /// <summary>
        /// Both handles are built from the same owner and context. Only Active serves reads and
        /// path changes; Primary is touched only by ResetNavigator.
        /// </summary>
        protected internal NavigatorHandle Primary;
        protected internal NavigatorHandle Active;
        /// <summary>
        /// This is a scratch buffer shared by GetNumericValue and GetLongValue. Each call
        /// overwrites it with the current text value before parsing.
        /// </summary>
        private TextBuffer3 numberBuffer = new TextBuffer3();

        public XPathWalker(object owner, object context) : base(owner, context) {
            Primary = new NavigatorHandle(owner, context);
            this.Active = new NavigatorHandle(owner, context);
            // The same setup runs here and again after each ResetTransfer, so both handles start
            // each transfer configured the same way.
            this.InitializeState();
        }

        private void InitializeState() {
            ResetNavigator();
            this.ConfigureOptions();
            numberBuffer.F();
        }

        public CertificateList GetNodeSet() {
            CertificateList result = this.Active.Y();
            return result;
        }

        public int GetChildCount() {
            int result = this.Active.T();
            return result;
        }

        public string GetOverwrite() {
            string result = this.Active.n();
            return result;
        }

        public string GetParentName() {
            string result = this.Active.L();
            return result;
        }

        public string GetPathText() {
            string result = this.Active.a();
            return result;
        }

        public void SetPath(string path) {
            this.Active.x(path);
        }

        public string GetSubTree() {
            string result = this.Active.w();
            return result;
        }

        public string GetTextValue() {
            string result = this.Active.D();
            return result;
        }

        /// <summary>
        /// The base reset runs first, and then the handles and the number buffer are set up again
        /// on top of it.
        /// </summary>
        public override void ResetTransfer() {
            base.ResetTransfer();
            this.InitializeState();
        }

        /// <summary>
        /// Option names are matched through request.x in order. When request.H() is true, the named
        /// value is returned. For XPath, the other branch sets the path from request.g(). A known
        /// name whose branch returns nothing falls through to "".
        /// </summary>
        protected internal override string ApplyOption(QueryContext request) {
            int index;

            if (request.x("XChildCount")) {
                if (request.H()) {
                    return Convert.ToString(GetChildCount());
                }
            } else if (request.x("XChildName")) {
                if (request.H()) {
                    index = request.k();

                    // The index must lie in 0 to count minus 1. With 3 children, index 3 or -1
                    // skips the lookup, and the method returns "".
                    if ((index >= 0) && (index < GetChildCount())) {
                        return ((JsonNode)GetNodeSet().H(index)).w();
                    }
                }
            } else if (request.x("XChildXText")) {
                if (request.H()) {
                    index = request.k();

                    if ((index >= 0) && (index < GetChildCount())) {
                        return ((JsonNode)GetNodeSet().H(index)).a();
                    }
                }
            } else if (request.x("XElement")) {
                if (request.H()) {
                    return this.GetOverwrite();
                }
            } else if (request.x("XParent")) {
                if (request.H()) {
                    return GetParentName();
                }
            } else if (request.x("XPath")) {
                if (request.H()) {
                    return this.GetPathText();
                }
                else {
                    SetPath(request.g());
                }
            } else if (request.x("XSubTree")) {
                if (request.H()) {
                    return GetSubTree();
                }
            } else if (request.x("XText")) {
                if (request.H()) {
                    return this.GetTextValue();
                }
            } else {
                return base.ApplyOption(request);
            }

            return "";
        }

        /// <summary>
        /// Active is reconfigured even when the response is empty. In that case a() returns 0, the
        /// method returns early, and Active is left with no document loaded.
        /// </summary>
        protected internal override void ProcessResponse(TextBuffer3 response) {
            this.ConfigureOptions();

            if (response.a() == 0) {
                return;
            }

            this.Active.w(response.n());
            this.Active.c();
        }

        internal void ResetNavigator() {
            Primary.g();
            Primary.T(true);
        }

        internal void ConfigureOptions() {
            this.Active.g();
            this.Active.T(true);
            this.Active.L("StringProcessingOptions=1");
            this.Active.L("ResolveXPathOnSet=False");
        }

        internal bool GetProgressStep() {
            // The result is true only when the inherited x returns 0 for "true" and the current
            // text value.
            bool result = x("true", this.GetTextValue()) == 0;
            return result;
        }

        internal int GetNumericValue() {
            numberBuffer.D(this.GetTextValue());
            int result = numberBuffer.B();
            return result;
        }

        internal long GetLongValue() {
            numberBuffer.D(this.GetTextValue());
            long result = numberBuffer.w();
            return result;
        }

        /// <summary>
        /// For basePath "/items", index 2 and suffix "/name", the path set is "/items/[2]/name".
        /// </summary>
        internal void BuildIndexedPath(string basePath, int index, string suffix) {
            SetPath(basePath + "/[" + index + "]" + suffix);
        }

        internal bool ContainsName(string name) {
            bool result = this.Active.IT(name);
            return result;
        }

        /// <summary>
        /// The current path is saved before SetLocalFile moves Active. On success, the text is
        /// copied into target and the saved path is set again. On failure, target is left as it was
        /// and the saved path is not reapplied.
        /// </summary>
        internal bool ReadFileInto(string path, TextBuffer3 target) {
            string previousPath = this.Active.a();
            bool result;
            bool found = this.SetLocalFile(path);

            if (!found) {
                result = false;
            } else {
                target.D(this.Active.D());
                this.Active.x(previousPath);
                result = true;
            }
            return result;
        }

        internal bool SetLocalFile(string path) {
            bool result = this.Active.Iw(path);
            return result;
        }

        /// <summary>
        /// The two parts are joined with no separator, so "a" and "b" are looked up as "ab".
        /// </summary>
        internal bool MatchesPair(string first, string second) {
            bool result = this.SetLocalFile(first + second);
            return result;
        }
    }
}
