/*
 * Data shapes exchanged with the report management API: a generic response envelope with its error
 * details, the request body sent for every call, and a cached theme record.
 */
using System;

namespace Tordarix.ReportFolderManagement
{
    [Serializable]
    public class AjaxResponse<ResultType>
    {
        public ResultType Result { get; set; }
        public bool Success { get; set; }
        public ErrorInfo Error { get; set; }
        public bool UnAuthorizedRequest { get; set; }
    }

    [Serializable]
    public class ErrorInfo
    {
        public int Code { get; set; }
        public string Message { get; set; }
        public string Details { get; set; }
    }

    /// <summary>
    /// Single request body for every API route; each caller fills only the fields its route reads,
    /// and UserId is overwritten from the session before sending.
    /// </summary>
    public class ReportInDto
    {
        public int UserId { get; set; }
        public long RoleId { get; set; }
        public string Name { get; set; }
        public string OldName { get; set; }
        public string Content { get; set; }
        public byte[] ByteContent { get; set; }
        public string ThemeType { get; set; }
    }

    public class ReportTheme
    {
        public string ThemeName { get; set; }
        public string ThemeContent { get; set; }
        public string ThemeType { get; set; }
    }
}
