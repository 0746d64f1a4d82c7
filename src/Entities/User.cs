/*
 * Plain data object for a user, with an integer id and four settable string fields for names,
 * email and nickname.
 */
using System.ServiceModel;
using RestSharp;
using PackageAdvicesService.Entities;

namespace PackageAdvicesService.Entities
{
    public class User
    {
        public int Id { get; set; }

        public string FirstName { get; set; }

        public string SecondName { get; set; }

        public string Email { get; set; }

        public string NickName { get; set; }
    }
}
