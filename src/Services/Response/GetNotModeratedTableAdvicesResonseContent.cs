using System.ServiceModel;
using PackageAdvicesService.Entities;

namespace PackageAdvicesService.Services.Response
{
    public class GetNotModeratedTableAdvicesResonseContent
    {
        public Advice[] Advices;
    }
}
