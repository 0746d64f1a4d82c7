/*
 * Reply content for GetUserPermissions, holding one Permissions record or null.
 */
using System.ServiceModel;
using PackageAdvicesService.Entities;

namespace PackageAdvicesService.Services.Response
{
    public class GetUserPermissionsResponseContent
    {
        public Permissions Permissions;
    }
}
