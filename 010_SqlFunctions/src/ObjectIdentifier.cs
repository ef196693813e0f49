/*
 * Object identifier element, tag 6, kept as dotted text. Decoding reads base-128 subidentifiers
 * from the content bytes and joins the resulting arcs with dots.
 */
namespace  SqlFunctions {

using  System.Text;

internal class ObjectIdentifier : AsnElement
{
    internal string DottedValue;

    public ObjectIdentifier()
    {
        this.F = 6;
    }

    public override void WriteOid(Asn1Node writer)
    {
        writer.G(this.DottedValue, this.F);
    }

    protected internal override void DecodeOid()
    {
        this.DottedValue = FormatArcs(this.DecodeArcs());
    }

    /// <summary>
    /// Slot 0 is held back so the first subidentifier can split into two arcs, x / 40 and x % 40.
    /// For example, bytes 2A 86 48 give 42 and (6 &lt;&lt; 7) + 0x48 = 840, hence 1.2.840.
    /// </summary>
    private int[] DecodeArcs()
    {
        bool flag = this.t != 0;
        if ((flag ? -1 : 0) == 0)
        {
            throw new CryptoException(0x1be, "Error decoding.");
        }
        int num2 = 1;
        int[] numArray = new int[0xff];
        int num = 0;
        for (int i = this.t; i > 0; )
        {
            int num3 = 0;
            do
            {
                int num4 = base.b[num++] & 0xff;
                // Values with any of the top seven bits set are rejected before the 7-bit shift,
                // keeping results within 32 bits.
                flag = (num3 & 0xfe000000L) == 0L;
                if ((flag ? -1 : 0) == 0)
                {
                    throw new CryptoException(0x1be, "Error decoding: subidentifier too loong.");
                }
                num3 = (num3 << 7) + (num4 & -129);
                i--;
                flag = (num4 & 0x80) != 0;
            }
            while ((flag ? -1 : 0) != 0);
            // With index 0 reserved and 255 slots, there is room for at most 254 subidentifiers.
            flag = num2 != 0xff;
            if ((flag ? -1 : 0) == 0)
            {
                throw new CryptoException(0x1be, "Error decoding: MaxObjID value (" + 0xff + ") has been reached.");
            }
            numArray[num2++] = num3;
        }
        int[] array = new int[num2];
        HelperUtilities.CopyIfNonEmpty(numArray, 0, array, 0, num2);
        int length = array[1];
        array[0] = length / 40;
        array[1] = length % 40;
        return array;
    }

    private static string FormatArcs(int[] values)
    {
        StringBuilder builder = new StringBuilder();
        int length = values.Length;
        for (int i = 0; i < length; i++)
        {
            // Masking with 0xFFFFFFFF prints each arc unsigned, so an arc that reached bit 31 is
            // not shown as negative.
            builder.Append(((long) 0xffffffffL) & values[i]);
            bool flag = i >= (length - 1);
            if ((flag ? -1 : 0) == 0)
            {
                builder.Append('.');
            }
        }
        return builder.ToString();
    }
}
}
