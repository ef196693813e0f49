/*
 * Pairs three wide-character pointers, source, target and extra, with an integer length each, plus
 * a flags word.
 */
using System;

namespace SqlFunctions
{
    internal struct PathBuffers
    {
        public unsafe char* Source;

        public int SourceLength;

        public unsafe char* Target;

        public int TargetLength;

        public unsafe char* Extra;

        public int ExtraLength;

        public int Flags;
    }

}
