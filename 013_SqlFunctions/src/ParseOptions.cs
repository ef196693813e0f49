/*
 * Bundles parser settings: three integer bit-flag words tested by mask, plus limits, affixes and
 * switches whose defaults are set in the constructor. Clone lets a caller change a copy without
 * altering the original.
 */
namespace SqlFunctions {
  internal class ParseOptions {

    public int ModeFlags;

	public int StateFlags;

	public int OptionFlags;

	public bool Strict;

    public int Level;
	
	public int MaxLength;

    public int Limit;

	public int Timeout;

    public string Prefix;

    public string Suffix;

    public bool Trim;

    public int Retries;

    public bool Enabled;

    public int Step;

    public bool Verbose;

    public bool AllowEmpty;

    public int Offset;

    public bool Recursive;

    /// <summary>
    /// ModeFlags 3 sets bits 1 and 2, and OptionFlags 58 sets bits 2, 8, 16 and 32.
    /// </summary>
    public ParseOptions() {
        ModeFlags = 3;

        StateFlags = 0;

        OptionFlags = 58;

        Strict = false;
        Level = 0;

        MaxLength = 100;

        Limit = -1;	

        Timeout = 300;

        Prefix = null;

        Suffix = null;

        Trim = false;
        
        Retries = -1;

        Enabled = true;

        Step = 1;

        Verbose = false;

        AllowEmpty = true;

        Offset = -1;

        Recursive = true;
    }	
	
	/// <summary>
	/// Returns true when any bit of the mask is set. For example, ModeFlags 3 with mask 6 gives 3
	/// &amp; 6 = 2.
	/// </summary>
	public bool HasModeFlag(int option) {
		return (ModeFlags & option) > 0;
	}

    public bool HasOptionFlag(int option) {
        return (OptionFlags & option) > 0;
    }
    
    public bool HasStateFlag(int fastPath) {
		return (StateFlags & fastPath) > 0;
	}

	/// <summary>
	/// Copies all eighteen fields one by one. A new field must be added here as well, or copies
	/// will carry its constructor default.
	/// </summary>
	public ParseOptions Clone()
	{
		ParseOptions copy = new ParseOptions();
		copy.ModeFlags = ModeFlags;
		copy.StateFlags = StateFlags;
		copy.OptionFlags = OptionFlags;
		copy.Strict = Strict;
		copy.Level = Level;
		copy.MaxLength = MaxLength;
		copy.Limit = Limit;
		copy.Timeout = Timeout;
		copy.Prefix = Prefix;
		copy.Suffix = Suffix;
		copy.Trim = Trim;
		copy.Retries = Retries;
		copy.Enabled = Enabled;
		copy.Step = Step;
		copy.Verbose = Verbose;
		copy.AllowEmpty = AllowEmpty;
		copy.Offset = Offset;
		copy.Recursive = Recursive;
		
		return copy;
	}
}
}
