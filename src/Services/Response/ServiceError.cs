/*
 * One error from a reply, made of a message and a numeric code, which ExecuteTask logs.
 */
using System.ServiceModel;

namespace PackageAdvicesService.Services.Response
{
    public class ServiceError
    {
        public string Message { get; set; }
        public int Code { get; set; }
    }
}
