/*
 * Common body of every outgoing request: access and refresh tokens, an application id, which
 * PAService sets to -1 or leaves at 0, and an account type.
 */
using System;
using System.ServiceModel;

namespace PackageAdvicesService.Services.Request
{
    public class BasicRequest
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public int ApplicationId { get; set; }
        public PackageAdvicesService.Entities.UserAccountType UserAccountType { get; set; }
    }
}
