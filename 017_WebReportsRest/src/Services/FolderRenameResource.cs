/*
 * Carries the current and new folder names for a rename request.
 */
namespace WebReports.Rest.Services
{
    public class FolderRenameResource
    {
        public string OldName {get; set;}
        public string NewName { get; set; }
    }
}
