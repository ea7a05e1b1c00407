using MDTWebAPI.Entities;
using MDTWebAPI.Models;

namespace MDTWebAPI.Services
{
    public interface IMDTRepository
    {
        #region Computers endpoints
        Task<List<ComputerAdministrators>>  GetCAdminsAsync(Dictionary<string, string> inputParameters);
        Task<List<ComputerApplications>>    GetCAppsAsync(Dictionary<string, string> inputParameters);
        Task<List<ComputerPackages>>        GetCPackagesAsync(Dictionary<string, string> inputParameters);
        Task<List<ComputerRoles>>           GetCRolesAsync(Dictionary<string, string> inputParameters);
        Task<List<ComputerSettings>>        GetCSettingsAsync(Dictionary<string, string> inputParameters);
        #endregion Computer endpoints

        #region Locations endpoints
        Task<List<LocationAdministrators>>  GetLAdminsAsync(LocationInfo lModel);
        Task<List<LocationApplications>>    GetLAppsAsync(LocationInfo lModel);
        Task<List<LocationPackages>>        GetLPackagesAsync(LocationInfo lModel);
        Task<List<LocationRoles>>           GetLRolesAsync(LocationInfo lModel);
        Task<List<Locations>>               GetLocationsAsync(LocationInfo lModel);
        Task<List<LocationSettings>>        GetLSettingsAsync(LocationInfo model);
        #endregion Locations endpoints

        #region MakeModels endpoints
        Task<List<MakeModelAdministrators>> GetMMAdminsAsync(MakeModelInfo mmModel);
        Task<List<MakeModelApplications>>   GetMMAppsAsync(MakeModelInfo mmModel);
        Task<List<MakeModelPackages>>       GetMMPackagesAsync(MakeModelInfo mmModel);
        Task<List<MakeModelRoles>>          GetMMRolesAsync(MakeModelInfo mmModel);
        Task<List<MakeModelSettings>>       GetMMSettingsAsync(MakeModelInfo mmModel);
        #endregion MakeModels endpoints

        #region Roles endpoints
        Task<List<RoleAdministrators>>      GetRAdminsAsync(List<string> rModel);
        Task<List<RoleApplications>>        GetRAppsAsync(List<string> rModel);
        Task<List<RolePackages>>            GetRPackagesAsync(List<string> rModel);
        Task<List<RoleSettings>>            GetRSettingsAsync(List<string> rModel);
        #endregion Roles endpoints
    }
}
