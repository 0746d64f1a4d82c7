/*
 * Body of a FindAdvice call: the BasicRequest fields plus UI element ids, MSI table ids and a
 * search text. PAService sends empty UI ids and empty text.
 */
using PackageAdvicesService.Entities;
using PackageAdvicesService.Services.Request;
using System.ServiceModel;

namespace PackageAdvicesService.Requests
{
    public class FindAdviceRequest : BasicRequest
    {
        public int[] AppUIIdList { get; set; }
        public int[] MsiTableIdList { get; set; }
        public string SearchText { get; set; }
    }
}
