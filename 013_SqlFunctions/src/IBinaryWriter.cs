/*
 * Void forwarding methods for statuses, failures, details, authentication data, headers, cookies,
 * redirects, raw writes and chunks. Several take an integer position first, and ForwardComplete
 * and ForwardFinish take nothing but that integer.
 */
using System;
using System.IO;

namespace SqlFunctions {
  internal interface IBinaryWriter {
    void ForwardStatus(int epos, String attribute);
    void ForwardFailure(int epos, String s);
    void ForwardDetail(string s, int r, string q);
    void ForwardAuthChallenge(String s, int i, String q);
    void ForwardStatusReport(int epos, String q);
    void ForwardWrite(int It, long Stream, int Type, byte[] Value);
    void ForwardComplete(int epos);
    void ForwardMethod(string q);
    void ForwardHeader(String s, String q);
    void ForwardAuthDetail(int epos, String s, String q);
    void ForwardRedirect(String srcql,bool[] jQNulls);
    void ForwardCookie(String s, String q, String r, String p, String o, bool f);
    /// <summary>
    /// The flag array comes last here, as it does in ForwardRedirect.
    /// </summary>
    void ForwardChunk(byte[] CUInPutData, String CU, String CUOutPutParameters, String CUInResults, bool[] jQNulls);
    void ForwardFinish(int epos);
  }
}
