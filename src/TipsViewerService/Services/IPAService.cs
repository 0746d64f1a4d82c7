/*
 * WCF contract of the local service. The data calls fetch advices, MSI tables and permissions, and
 * each one passes tokens and an account type. Subscribe and Unsubscribe register or drop the
 * caller's duplex callback channel. Results pushed through IPAServiceCallback.OnShowTips are the
 * same ones that ShowMsiTableTips returns.
 */
using System.Collections.Generic;
using System.ServiceModel;
using PackageAdvicesService.Entities;

namespace PackageAdvicesService.Services
{
    /// <summary>
    /// CallbackContract makes the contract duplex, so clients must connect through a channel that
    /// supplies a callback instance.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IPAServiceCallback))]
    public interface IPAService
    {
        [OperationContract]
        IEnumerable<FindAdviceResult> ShowMsiTableTips(string accessToken, string refreshToken, UserAccountType accountType, string applicationCode, List<string> msiTableNameList);

        [OperationContract]
        FindAdviceResult GetNotModaratedTableTips(string accessToken, string refreshToken, UserAccountType accountType, string applicationCode);

        [OperationContract]
        bool SubmitTableAdvice(string accessToken, string refreshToken, UserAccountType accountType, string applicationCode, List<string> msiTableNameList, Advice advice);

        [OperationContract]
        List<MsiTable> GetMsiTables(string accessToken, string refreshToken, UserAccountType accountType);

        [OperationContract]
        Permissions GetUserPermissions(string accessToken, string refreshToken, UserAccountType accountType);

        [OperationContract]
        bool Subscribe();

        [OperationContract]
        bool Unsubscribe();

        /// <summary>
        /// Round-trip check: the implementation returns the given name unchanged.
        /// </summary>
        [OperationContract]
        string Ping(string name);
    }
}
