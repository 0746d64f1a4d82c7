/*
 * Names of the remote service methods. PAService passes each one as the resource of a POST
 * RestRequest, so each must match the matching endpoint name on the server.
 */
namespace PackageAdvicesService.Request
{
    public static class ServiceMethods
    {
        public static string FindAdvice = "FindAdvice";
        public static string GetMsiTables = "GetMsiTables";
        public static string SubmitAdvice = "SubmitAdvice";
        public static string GetUserPermissions = "GetUserPermissions";
        public static string GetNotModeratedTableAdvices = "GetNotModeratedTableAdvices";
    }
}
