/*
 * Three enums of integer ids: group ids, where 0 means no group, one MSI table id and one
 * application UI id.
 */
using System.ServiceModel;
using RestSharp;
using PackageAdvicesService.Entities;

namespace PackageAdvicesService.Entities
{
    public enum GroupIds
    {
        NoGroup = 0,
        LinkedIn = 1
    }

    public enum MsiTableIds
    {
        Components = 1
    }

    public enum ApplicationUIIds
    {
        Files = 1
    }
}
