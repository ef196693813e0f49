namespace WebReports.Ajax
{
    /// <summary>
    /// Each alias equals one of the three base values, so a switch on the base names covers them
    /// all.
    /// </summary>
    public enum AjaxSessionStateRequirement : int
    {
        None,
        Read,
        ReadWrite,
        // the other names the callbacks use for the same three kinds of access
        ReadOnly = Read,
        RequiresReadOnly = Read,
        ReadonlySessionRequired = Read,
        Required = ReadWrite,
        WriteRequired = ReadWrite,
        WriteAccess = ReadWrite,
        RequiresWrite = ReadWrite,
        RequiresSessionReadWrite = ReadWrite,
        ReadWriteRequiresSession = ReadWrite,
        RequireExclusive = ReadWrite,
        RequiresExclusive = ReadWrite
    }
}
