/*
 * Integer element, tag 2, decoded into a 32-bit int.
 */
namespace  SqlFunctions {


internal class IntegerNode : AsnElement
{
    internal int IntValue;

    public IntegerNode()
    {
        this.F = 2;
    }

    public override void WriteInteger(Asn1Node writer)
    {
        writer.a(this.IntValue, this.F);
    }

    /// <summary>
    /// Rejects t above 4, the most an int holds. Starting at -1 when the first byte's top bit is
    /// set sign-extends the result, so FF 85 gives -123.
    /// </summary>
    protected internal override void DecodeInteger()
    {
        bool flag = this.t <= 4;
        if ((flag ? -1 : 0) == 0)
        {
            throw new CryptoException(0x1be, "Error decoding.");
        }
        this.IntValue = ((base.b[0] & 0x80) != 0) ? -1 : 0;
        for (int num = 0; num < this.t; num++)
        {
            this.IntValue = (this.IntValue << 8) | (base.b[num] & 0xff);
        }
    }
}
}
