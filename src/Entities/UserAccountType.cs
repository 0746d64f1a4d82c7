/*
 * Three enums: account type, application id and advice category. In AdviceCategoryTypes, All is
 * the bitwise OR of 1 and 2, so it equals 3.
 */
using System.ServiceModel;
using RestSharp;
using PackageAdvicesService.Entities;

namespace PackageAdvicesService.Entities
{
    public enum UserAccountType
    {
        Google = 1
    }

    public enum ApplicationIds
    {
        MsiEditor = 1
    }

    public enum AdviceCategoryTypes
    {
        AppUIAdvice = 1,
        MsitableAdvice = 2,
        All = AppUIAdvice | MsitableAdvice
    }
}
