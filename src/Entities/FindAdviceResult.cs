/*
 * Pairs a header text with the advices listed under it; PAService leaves Tips null for header-only
 * entries.
 */
using System.Collections.Generic;
using System.ServiceModel;
using RestSharp;
using PackageAdvicesService.Entities;

namespace PackageAdvicesService.Entities
{
    public class FindAdviceResult
    {
        public string HeaderText { get; set; }
        public List<Advice> Tips { get; set; }
    }
}
