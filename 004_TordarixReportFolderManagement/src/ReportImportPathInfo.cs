/*
 * Groups one report import's folder, file path and output file names as plain settable strings
 * with no validation.
 */
namespace Tordarix.ReportFolderManagement
{
    public class ReportImportPathInfo
    {
        public string FolderName { get; set; }
        public string ReportName { get; set; }
        public string FilePath { get; set; }
        public string BatchOutputFileName { get; set; }
        public string ScheduleOutputFileName { get; set; }

    }
}
