/*
 * Generic reply wrapper: the BasicResponse status plus a typed Content, which ExecuteTask returns
 * on success.
 */
using System.ServiceModel;

namespace PackageAdvicesService.Services.Response
{
    public class ResponseTemplate<T> : BasicResponse
    {
        public T Content;
    }
}
