/*
 * Constant strings naming JSON fields of a reply: the status, the errors and the content, plus the
 * three fields of a FindAdvice content.
 */
using System.ServiceModel;

namespace PackageAdvicesService.Services.Response
{
    public static class ResponseFields
    {
        public static string IsOk = "IsOk";
        public static string ErrorList = "ErrorList";
        public static string Content = "Content";
        public static string MsiTableIdAdvices = "MsiTableIdAdvices";
        public static string AppUIIdAdvices = "AppUIIdAdvices";
        public static string Advices = "Advices";
    }
}
