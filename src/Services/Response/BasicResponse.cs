/*
 * Status part of every reply: an ok flag, and the errors that ExecuteTask logs when that flag is
 * false.
 */
using System.ServiceModel;

namespace PackageAdvicesService.Services.Response
{
    public class BasicResponse
    {
        public bool IsOk;
        public ServiceError[] Errors;
    }
}
