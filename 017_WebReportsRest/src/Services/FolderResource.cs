/*
 * Describes the result of one folder operation: the path as Name, and an outcome kept as an enum
 * but exposed through Status as the member's name string.
 */
using WebReports.Rest.Services.Accessors;

namespace WebReports.Rest.Services
{
    public class FolderResource: IClientResource
    {
        public enum FolderStatus
        {
                Created, 
                Exists,
                DoesNotExist,
                Deleted,
                Renamed,
        };
    
        /// <summary>
        /// Holds Created, the first enum value, until a status is set.
        /// </summary>
        private FolderStatus folderStatus;
        private void setStatus(string val) {
            // Parses by enum member name, so a string that names no member throws.
            folderStatus = (FolderStatus)System.Enum.Parse(typeof(FolderStatus), val);     
        }
    
        private string getStatus() {
            return System.Enum.GetName (typeof(FolderStatus), folderStatus);
        }
        
        public void setStatus(FolderStatus fs)
        {
            folderStatus = fs;
        }
        
        public FolderStatus setStatusEnum() {
            return folderStatus;
        }
        
        // Variables
        public string Id { get; set; }
        public string Name { get; set; }
        
        public string Status {
             get {
                 return getStatus();
             }
             set
             {
                setStatus(value);
             } 
        }

    }
}
