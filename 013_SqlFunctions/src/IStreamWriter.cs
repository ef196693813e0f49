/*
 * Extends IFileUploader with chunk writes carrying a processed flag, detail, failure, status and
 * report callbacks, and Flush.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface IStreamWriter : IFileUploader {
    void WriteChunk(byte[] value, bool processed);
    void OnDetail(String s, int i, string q);
    void OnFailure(int epos, String q);
    void OnStatus(int code, String text);
    void OnReport(int code, String text);
    void Flush();
  }
}
