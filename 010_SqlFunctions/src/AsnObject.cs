/*
 * Abstract base of the ASN.1 element classes, inheriting the shared encoding constants. Clone
 * makes a shallow memberwise copy, while equality and hashing stay reference-based because neither
 * this class nor its base overrides them meaningfully.
 */
namespace  SqlFunctions {

using  System;

internal abstract class AsnObject : EncodingConstants, ICloneable
{
    protected AsnObject()
    {
    }

    public virtual object Clone()
    {
        object obj2 = this.MemberwiseClone();
        return obj2;
    }

    public override bool Equals(object other)
    {
        return base.Equals(other);
    }

    public override int GetHashCode()
    {
        int num = base.GetHashCode();
        return num;
    }

    public virtual void CopyFrom(AsnObject source)
    {
    }

    public virtual string GetTypeName()
    {
        string typeName = null;
        return typeName;
    }
}
}
