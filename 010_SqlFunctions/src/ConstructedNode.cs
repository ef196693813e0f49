/*
 * Base for elements built from an ordered child list, tag 0x31 by default, with subclasses
 * creating and writing the children. DecodeChildren decodes children in turn, and after each
 * finished one ConsumeEndOfContents decides whether this node is complete.
 */
namespace  SqlFunctions {


internal abstract class ConstructedNode : AsnElement
{
    /// <summary>
    /// Sum of u + t over finished children, reset only in the constructor.
    /// </summary>
    private int consumedLength;
    internal HeaderList Children;

    public ConstructedNode()
    {
        this.F = 0x31;
        this.Children = new HeaderList();
        this.consumedLength = 0;
    }

    public void AddChild(AsnElement child)
    {
        this.Children.Add(child);
    }

    public int CountChildren()
    {
        return this.Children.F();
    }

    public AsnElement GetChild(int index)
    {
        return (AsnElement) this.Children.K(index);
    }

    /// <summary>
    /// With D set, c is set only when two zero bytes sit at offset, and those bytes are then
    /// skipped. Otherwise c is set once the sum reaches t, e.g. children of 5 and 7 against t = 12.
    /// </summary>
    protected internal int ConsumeEndOfContents(int length, byte[] data, int offset)
    {
        this.consumedLength += length;
        bool flag = !this.D;
        if ((flag ? 1 : 0) == 0)
        {
            flag = ((data.Length <= (offset + 1)) || (this.h(data, offset) != 0)) || (this.h(data, offset + 1) != 0);
            if ((flag ? 0 : 1) != 0)
            {
                this.c = true;
                offset += 2;
            }
        }
        else
        {
            flag = this.consumedLength >= this.t;
            if ((flag ? 1 : 0) != 0)
            {
                this.c = true;
            }
        }
        return offset;
    }

    protected internal override int DecodeChildren(byte[] data, int offset)
    {
        while (!this.c)
        {
            AsnElement child;
            int num = this.Children.F();
            // A new child is made only if none exists or the last one is complete; otherwise the
            // unfinished last child resumes.
            bool flag = (num <= 0) || this.GetChild(num - 1).c;
            if ((flag ? 1 : 0) != 0)
            {
                child = this.CreateChild();
                this.Children.Add(child);
            }
            else
            {
                child = this.GetChild(num - 1);
            }
            child.q(false);
            offset = child.Ok(data, offset);
            flag = child.c;
            if ((flag ? 1 : 0) == 0)
            {
                return offset;
            }
            child.J();
            offset = this.ConsumeEndOfContents(child.u + child.t, data, offset);
        }
        return offset;
    }

    protected internal abstract AsnElement CreateChild();
    public abstract override void WriteChildren(Asn1Node writer);
}
}
