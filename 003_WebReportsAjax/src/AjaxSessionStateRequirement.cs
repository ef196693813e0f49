namespace WebReports.Ajax
{
    public enum AjaxSessionStateRequirement : int
    {
        None,
        Read,
        ReadWrite
    }
}
