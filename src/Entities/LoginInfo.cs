/*
 * Pairs a token string with the UserAccountType it belongs to; both are settable.
 */
using System.ServiceModel;
using RestSharp;
using PackageAdvicesService.Entities;

namespace PackageAdvicesService.Entities
{
    public class LoginInfo
    {
        public string Token { get; set; }
        public UserAccountType AccountType { get; set; }
    }
}
