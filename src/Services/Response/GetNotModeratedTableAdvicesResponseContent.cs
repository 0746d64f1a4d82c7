/*
 * Reply content for GetNotModeratedTableAdvices, holding only the returned advices.
 */
using System.ServiceModel;
using PackageAdvicesService.Entities;

namespace PackageAdvicesService.Services.Response
{
    public class GetNotModeratedTableAdvicesResponseContent
    {
        public Advice[] Advices;
    }
}
