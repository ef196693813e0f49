/*
 * Declares two enums of lowercase names for schedule job kinds and export formats, each numbered
 * from zero.
 */
using Newtonsoft.Json;
using NodaTime;
using System.Web;

namespace WebReports.Rest.Services
{
    public enum ScheduleApiJobType { report, batch, email, disk }

    public enum ScheduleApiExportType { pdf, rtf, excel, csv }
}
