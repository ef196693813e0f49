/*
 * Converts between Text and one element whose form is chosen by the low four bits of o. ReadFrom
 * picks a helper type from those bits, lets it decode, and turns its bytes into Text: dotted
 * decimal for 7, a zero-terminated string for an identifier-tagged value under 0, and
 * StringUtil.fn otherwise. Encode supports only 1, 2, 6 and 7 and throws on the rest.
 */
using System;
namespace SqlFunctions 
{
	internal sealed  class SubjectAltName:hkB
	{
		/// <summary> 
		/// Public access for DNSName, IPAddress, etc. 
		/// </summary>
		internal string Text = "";
		internal int Tag = 0;
		public SubjectAltName():base()
		{
			this.o = 160;
			return ;
		}
		public override  void  Encode(Asn1Encoder output)
		{
			Asn1Encoder content = new Asn1Encoder();
			content.y((int)this.o);
			// Example: o = 0x87 (135) gives 135 & 15 = 7, which takes the four-part branch.
			this.Tag = ((int)this.o & 15);
			int tag = ((int)this.o & 15);
			switch (tag)
			{
				case 1:
				case 2:
				case 6:
					content.K(StringUtil.fB(this.Text));
					break;
				case 7:
					string[] parts = StringUtil.z(this.Text, ".");
					// Text must split into exactly four parts. Each part is parsed as an int and
					// only its low eight bits are kept, so "300" becomes 44.
					if (4 != parts.Length)
						throw new TlsException(this.Text + " not supported");
					byte[] address = new byte[4];
					var first = int.Parse(parts[0]);
					first = (((int)first & 255));
					address[0] = (byte)first;
					address[1] = (byte)(((int)int.Parse(parts[1]) & 255));
					address[2] = (byte)(((int)int.Parse(parts[2]) & 255));
					address[3] = (byte)(((int)int.Parse(parts[3]) & 255));
					content.K(address);
					break;
				case 0:
				case 8:
				default:
					throw new TlsException("SubjectAltName:" + this.o + " not supported.");
			}
			;
			output.p(content.qE());
			return ;
		}
		public override int ReadFrom(byte[] data, int offset)
		{
			if (offset >= data.Length)
				return offset;
			int start = default(int);
			start = offset;
			hkB item = null;
			int tag = this.I(data, offset) & 15;
			this.Tag = tag;
			switch (tag)
			{
				case 0:
					item = new ContentTypeAttribute();
					break;
				case 1:
					item = new hUM();
					break;
				case 2:
					item = new hUM();
					break;
				case 6:
					item = new hUM();
					break;
				case 7:
					item = new hUS();
					break;
				default:
					throw new TlsException(446, "Error decoding.");
			}
			;
			// o is rebuilt as the low bits plus 0x80, so reading 0xA0 stores 0x80 while tag stays
			// 0.
			this.o = (byte)((int)tag | 128);
			item.U(this.I(data, offset));
			offset = item.ReadFrom(data, offset);
			// A failed item read reports the starting offset, as if nothing had been consumed.
			if (!item.drk)
				return start;
            if (0 == tag && ((ContentTypeAttribute)item).Identifier.v.Equals("1.3.6.1.4.1.311.20.2.3"))
            {
                byte[] name = ((ContentTypeAttribute)item).Content.U.j;
                int length = 0;
                // Stops at the first zero byte, so zero padding is left out of Text.
                while ((length < name.Length) && (0 != name[length]))
                {
                    length++;
                }
                Text = StringUtil.ii(name, 0, length);
            }
			else if (7 == tag)
			{
				if (4 != item.j.Length)
					throw new TlsException(446, "Error decoding.");
				this.Text = (item.j[0] & 255) + "." + (item.j[1] & 255) + "." + (item.j[2] & 255) + "." + (item.j[3] & 255);
			}
			else
			{
				Text = StringUtil.fn(item.j);
			}
			;
			this.P = item.P;
			this.drj = item.drj;
			offset = base.K(data, offset);
			return offset;
		}
	}
}
