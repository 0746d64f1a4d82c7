/*
 * Reply content for GetMsiTables, carrying the table array that fills DataCache.
 */
using System.ServiceModel;
using PackageAdvicesService.Entities;

namespace PackageAdvicesService.Services.Response
{
    public class GetMsiTablesResponseContent : BasicResponse
    {
        public MsiTable[] MsiTables;
    }
}
