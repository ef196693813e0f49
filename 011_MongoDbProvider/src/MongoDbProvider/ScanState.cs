namespace MongoDbProvider {
    using System;

    /// <summary>
    /// Scanning state starts finished false, at the start, with offset zero and every buffer
    /// cleared.
    /// </summary>
    internal sealed class ScanState : ICloneable {
        private bool finished;
        private bool atStart;
        private long offset;
        private TextBuffer3 nameBuffer = new TextBuffer3();
        private TextBuffer3 valueBuffer = new TextBuffer3();
        private TextBuffer3 prefixBuffer = new TextBuffer3();
        private TextBuffer3 suffixBuffer = new TextBuffer3();
        private TextBuffer3 pathBuffer = new TextBuffer3();
        private TextBuffer3 keyBuffer = new TextBuffer3();
        private TextBuffer3 typeBuffer = new TextBuffer3();
        private TextBuffer3 extraBuffer = new TextBuffer3();

        public ScanState() {
            Reset();
        }

        /// <summary>
        /// Resets every field in place; buffers are cleared rather than replaced. A clone has its
        /// own buffers, so it is not cleared with them.
        /// </summary>
        public void Reset() {
            finished = false;
            atStart = true;
            offset = 0;
            nameBuffer.F();
            valueBuffer.F();
            prefixBuffer.F();
            suffixBuffer.F();
            pathBuffer.F();
            this.keyBuffer.F();
            this.typeBuffer.F();
            extraBuffer.F();
        }

        /// <summary>
        /// MemberwiseClone copies the flags and offset; each buffer is replaced by a new one holding
        /// the source's text, so a later edit or Reset on either copy leaves the other as it was.
        /// </summary>
        public object Clone() {
            ScanState result = (ScanState)MemberwiseClone();
            result.nameBuffer = new TextBuffer3();
            result.nameBuffer.D(nameBuffer.n());
            result.valueBuffer = new TextBuffer3();
            result.valueBuffer.D(valueBuffer.n());
            result.prefixBuffer = new TextBuffer3();
            result.prefixBuffer.D(prefixBuffer.n());
            result.suffixBuffer = new TextBuffer3();
            result.suffixBuffer.D(suffixBuffer.n());
            result.pathBuffer = new TextBuffer3();
            result.pathBuffer.D(pathBuffer.n());
            result.keyBuffer = new TextBuffer3();
            result.keyBuffer.D(this.keyBuffer.n());
            result.typeBuffer = new TextBuffer3();
            result.typeBuffer.D(this.typeBuffer.n());
            result.extraBuffer = new TextBuffer3();
            result.extraBuffer.D(extraBuffer.n());
            return result;
        }
    }
}
