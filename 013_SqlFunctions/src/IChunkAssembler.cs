/*
 * Start and Append both take a name and a byte range given by offset and count. IsComplete is the
 * only query.
 */
using System;

using nsoftware.Sys.Internal.Public;

#pragma warning disable 0169

namespace SqlFunctions {
  internal interface IChunkAssembler {
    
    void Start(String name, byte[] options, int offset, int count);

    
    bool IsComplete();

    
    void Append(String name, byte[] options, int offset, int count);
  }
}
