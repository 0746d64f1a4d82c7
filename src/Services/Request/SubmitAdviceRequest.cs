/*
 * Body of a SubmitAdvice call: the BasicRequest fields, the advice to store, and the UI and MSI
 * table ids it belongs to.
 */
using System.ServiceModel;
using PackageAdvicesService.Entities;

namespace PackageAdvicesService.Services.Request
{
    public class SubmitAdviceRequest : BasicRequest
    {
        public int[] AppUIIdList { get; set; }
        public int[] MsiTableIdList { get; set; }
        public Advice Advice { get; set; }
    }
}
