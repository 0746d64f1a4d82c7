/*
 * FindAdvice reply content: maps from a table or UI id, written as a string key, to advice ids,
 * plus the advice objects those ids refer to.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using RestSharp;
using PackageAdvicesService.Entities;

namespace PackageAdvicesService.Services.Response
{
    public class FindAdviceResponseContent
    {
        public Dictionary<string, int[]> MsiTableIdAdvices;
        public Dictionary<string, int[]> AppUIIdAdvices;
        public Advice[] Advices;
    }
}
