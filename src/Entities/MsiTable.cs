/*
 * Describes one MSI table by id, name, description and a custom flag; DataCache keys these by
 * lowercased Name.
 */
using System.ServiceModel;
using RestSharp;
using PackageAdvicesService.Entities;

namespace PackageAdvicesService.Entities
{
    public class MsiTable
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Iscustom { get; set; }
    }
}
