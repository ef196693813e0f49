/*
 * Holds four text buffers that nothing here reads or writes; Clone copies the object shallowly, so
 * a clone shares the same four buffer objects.
 */
namespace MongoDbProvider {
    using System;

    internal sealed class ComparerCache : ICloneable {
        private TextBuffer3 firstBuffer = new TextBuffer3();
        private TextBuffer3 secondBuffer = new TextBuffer3();
        private TextBuffer3 thirdBuffer = new TextBuffer3();
        private TextBuffer3 fourthBuffer = new TextBuffer3();

        public ComparerCache() {

        }

        public object Clone() {
            object result = MemberwiseClone();
            return result;
        }
    }
}
