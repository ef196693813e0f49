/*
 * Input handlers for strings and integers. AddAttribute and ValidateChain both take a byte array
 * and three strings, and differ only in what follows: a flag for one, two integers for the other.
 */
using System;


namespace SqlFunctions {
  internal interface IByteWriter {
    void HandleStringIntInput(String s, int i, String r, int f);
    void HandleIntInput(int epos, String r);
    void AddAttribute(byte[] CUOutPutData, string CU, string CUOutPutParameters, string CUInResults, bool flag);
    void ValidateChain(byte[] CUOutPutData, string CU, string CUOutPutParameters, string CUInResults, int CUInTransValue, int CUInIndexValue);
    void HandleStringInput(String s);
  }
}
