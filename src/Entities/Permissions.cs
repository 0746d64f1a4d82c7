/*
 * Permission record: its own id, a user id and flags for edit, create and view. PAService returns
 * a default instance with all flags false when fetching fails.
 */
using System.ServiceModel;
using RestSharp;
using PackageAdvicesService.Entities;

namespace PackageAdvicesService.Entities
{
    public class Permissions
    {
        public int Id { get; set; }
        public int Userid { get; set; }
        public bool Canedit { get; set; }
        public bool Cancreate { get; set; }
        public bool Canview { get; set; }
    }
}
