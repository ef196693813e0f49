/*
 * Holds an ASN.1 time as text plus its tag, UTCTime (0x17) by default. GetFullTime turns a
 * 13-character UTCTime into the 15-character four-digit-year form and passes a 15-character
 * GeneralizedTime (0x18) through as is; any other tag or length throws CryptoException. DecodeTime
 * fills the text and the tag from the fields b and l.
 */
namespace  SqlFunctions {

using  System;

internal sealed class AsnTime : AsnElement
{
    internal string TimeText = "";

    public AsnTime()
    {
        this.F = 0x17;
        this.q(false);
    }

    public AsnTime(string timeText)
    {
        this.F = 0x17;
        this.TimeText = timeText;
        this.q(false);
    }

    public string GetFullTime()
    {
        string str = "";
        bool flag = (this.F != 0x17) || (this.TimeText.Length != 13);
        if ((flag ? 1 : 0) == 0)
        {
            string s = StringHelper.J(this.TimeText, 0, 2);
            // Two-digit years of 50 or more go to the 1900s and lower ones to the 2000s, so
            // "491231235959Z" gives "20491231235959Z" and "500101000000Z" gives "19500101000000Z".
            flag = int.Parse(s) >= 50;
            if ((flag ? -1 : 0) == 0)
            {
                str = "20" + this.TimeText;
            }
            else
            {
                str = "19" + this.TimeText;
            }
        }
        else
        {
            flag = (this.F != 0x18) || (this.TimeText.Length != 15);
            if ((flag ? 1 : 0) == 0)
            {
                str = this.TimeText;
            }
            else
            {
                throw new CryptoException("Could not parse the ASN.1 Date.");
            }
        }
        bool flag2 = !str.EndsWith("Z");
        return (flag2 ? str : StringHelper.n(str, new char[] { 'Z' }));
    }

    public override void WriteTime(Asn1Node writer)
    {
        writer.C(StringHelper.ta(this.TimeText), this.F);
    }

    protected internal override void DecodeTime()
    {
        this.TimeText = StringHelper.tS(this.b);
        this.F = this.l;
    }
}
}
