/*
 * Fills in the rXm base with fresh ComparisonKeys, ParserState and RecordBuffer objects and
 * returns the HeaderList fields J, C and b as its three pools. It handles the GoogleProjectId and
 * OAuthAuthorization settings itself and forwards six callbacks to g whenever g is set.
 */
using System.Net.Security;

namespace SqlFunctions
{
  internal sealed class SecureMessageFactory : rXm<ComparisonKeys, ParserState, RecordBuffer>
  {
    /// <summary>
    /// Each Create method builds a new object per call; nothing is cached.
    /// </summary>
    protected internal override ComparisonKeys CreateHeaders()
    {
      ComparisonKeys result = new ComparisonKeys();
      return result;
    }

    protected internal override ParserState CreateBody()
    {
      ParserState result = new ParserState();
      return result;
    }

    protected internal override RecordBuffer CreateTrailer()
    {
      RecordBuffer result = new RecordBuffer();
      return result;
    }

    /// <summary>
    /// The pools are the stored fields, so repeated calls return the same lists.
    /// </summary>
    protected internal override HeaderList GetPrimaryPool()
    {
      HeaderList result = this.J;
      return result;
    }

    protected internal override HeaderList GetSecondaryPool()
    {
      HeaderList result = this.C;
      return result;
    }

    protected internal override HeaderList GetTertiaryPool()
    {
      HeaderList result = this.b;
      return result;
    }

    /// <summary>
    /// For the two handled keys, a setting with no assignment returns U() or q() respectively. A
    /// setting with a value passes it to XR or l and returns an empty string. Every other key is
    /// resolved by the base class.
    /// </summary>
    protected internal override string ResolveAuthorization(IniSetting setting)
    {
      string s;
      bool flag = setting.KeyMatches("GoogleProjectId");
      if (flag)
      {
        flag = setting.HasNoAssignment();
        if (flag)
        {
          s = this.U();
          return s;
        }
        this.XR(setting.GetValue());
      }
      else
      {
        flag = setting.KeyMatches("OAuthAuthorization");
        if (flag)
        {
          flag = setting.HasNoAssignment();
          if (flag)
          {
            s = this.q();
            return s;
          }
          this.l(setting.GetValue());
        }
        else
        {
          s = base.ResolveAuthorization(setting);
          return s;
        }
      }
      s = "";
      return s;
    }

    public override void AX(string value1, string value2, string value3, string value4)
    {
      // When g is null the callback is dropped without an error; the same holds for the other
      // forwarders below.
      if (this.g != null)
      {
        this.g.DA(value1, value2, value3, value4);
      }
    }

    public override void wj(int start, int count, bool[] flags)
    {
      if (this.g != null)
      {
        this.g.wR(start, count, flags);
      }
    }

    public override void kO(string name, string value)
    {
      if (this.g != null)
      {
        this.g.kQ(name, value);
      }
    }

    /// <summary>
    /// All eleven arguments go to g.w in the order received.
    /// </summary>
    public override void D(string text1, string text2, string text3, long number, string text4, string text5, string text6, string text7, string text8, bool option1, bool option2)
    {
      if (this.g != null)
      {
        this.g.w(text1, text2, text3, number, text4, text5, text6, text7, text8, option1, option2);
      }
    }

    public override void A(int index, string text1, string text2, long number, string text3, string text4, string text5)
    {
      if (this.g != null)
      {
        this.g.D(index, text1, text2, number, text3, text4, text5);
      }
    }

    public override void kk(string name, string value)
    {
      if (this.g != null)
      {
        this.g.kE(name, value);
      }
    }
  }
}
