/*
 * Shared static constants for text and byte handling: CR, LF, colon, space, tab, CRLF, a blank
 * line, the platform newline and a runtime tag. The static constructor builds them all once, and
 * AsnObject inherits the class so element classes can use them unqualified.
 */
namespace  SqlFunctions {

using  System;
using  System.Configuration;

internal class EncodingConstants
{
    public static byte[] EmptyBytes;
    public static char[] EmptyChars;
    public static string CarriageReturnText;
    public static string LineFeedText;
    public static string ColonText;
    public static string CrLfText;
    public static byte[] CarriageReturnByte;
    public static byte[] LineFeedByte;
    public static byte[] SpaceByte;
    public static byte[] TabByte;
    public static byte[] CrLfBytes;
    public static byte[] BlankLineBytes;
    public static string NewLine;
    public static byte[] NewLineBytes;
    public static string RuntimeTag;

    static EncodingConstants()
    {
        EmptyBytes = new byte[0];
        EmptyChars = new char[0];
        CarriageReturnText = '\r'.ToString();
        LineFeedText = '\n'.ToString();
        ColonText = ':'.ToString();
        CrLfText = CarriageReturnText + LineFeedText;
        CarriageReturnByte = new byte[] { 13 };
        LineFeedByte = new byte[] { 10 };
        SpaceByte = new byte[] { 0x20 };
        TabByte = new byte[] { 9 };
        CrLfBytes = new byte[] { 13, 10 };
        BlankLineBytes = new byte[] { 13, 10, 13, 10 };
        // NewLine follows the host, "\r\n" on Windows, so it can differ from CrLfText.
        NewLine = EncodingConstants.GetNewLine();
        NewLineBytes = StringHelper.ta(EncodingConstants.NewLine);
        // The runtime tag is "DN" plus the runtime's major version, e.g. "DN4" on version 4.x.
        RuntimeTag = EncodingConstants.BuildRuntimeTag();
        // Any exception from reading configuration is swallowed, so it cannot make type
        // initialization of these constants fail.
        try
        {
            ConfigurationSettings.GetConfig("");
        }
        catch (Exception)
        {
        }
    }

    public static string GetNewLine()
    {
        string newLine = Environment.NewLine;
        return newLine;
    }

    public static string BuildRuntimeTag()
    {
        string str = "DN" + Environment.Version.Major;
        return str;
    }

    public static int GetOsMajorVersion()
    {
        return Environment.OSVersion.Version.Major;
    }
}
}
