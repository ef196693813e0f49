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
        /// Resets every field in place; buffers are cleared rather than replaced, so clones sharing
        /// them are cleared too.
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
        /// MemberwiseClone copies the flags and offset but shares the buffers, so a later Reset on
        /// either copy clears both.
        /// </summary>
        public object Clone() {
            object result = MemberwiseClone();
            return result;
        }
    }
}
