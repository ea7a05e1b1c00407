/*
 * Declares the asynchronous query contract that callers use to fetch lists of entity rows for
 * computers, locations, make/model pairs and roles. Each method returns a task that yields a list
 * of a single entity type. The groups differ mainly in the shape of their input: computers and
 * locations take string key/value pairs, make/model methods take a MakeModelInfo, and role methods
 * take a list of strings.
 */
using MDTWebAPI.Entities;
using MDTWebAPI.Models;

namespace MDTWebAPI.Services
{
    public interface IMDTRepository
    {
        #region Computers endpoints
        /// <summary>
        /// The input is a sequence of string pairs rather than a dictionary, so the same key can
        /// appear more than once; how duplicates are handled is up to each implementation.
        /// </summary>
        Task<List<ComputerAdministrators>>  GetCAdminsAsync(IEnumerable<KeyValuePair<string, string>> inputParameters);
        Task<List<ComputerApplications>>    GetCAppsAsync(IEnumerable<KeyValuePair<string, string>> inputParameters);
        Task<List<ComputerPackages>>        GetCPackagesAsync(IEnumerable<KeyValuePair<string, string>> inputParameters);
        Task<List<ComputerRoles>>           GetCRolesAsync(IEnumerable<KeyValuePair<string, string>> inputParameters);
        Task<List<ComputerSettings>>        GetCSettingsAsync(IEnumerable<KeyValuePair<string, string>> inputParameters);
        #endregion Computer endpoints

        #region Locations endpoints
        Task<List<LocationAdministrators>>  GetLAdminsAsync(IEnumerable<KeyValuePair<string, string>> inputParameters);
        Task<List<LocationApplications>>    GetLAppsAsync(IEnumerable<KeyValuePair<string, string>> inputParameters);
        Task<List<LocationPackages>>        GetLPackagesAsync(IEnumerable<KeyValuePair<string, string>> inputParameters);
        Task<List<LocationRoles>>           GetLRolesAsync(IEnumerable<KeyValuePair<string, string>> inputParameters);
        Task<List<Locations>>               GetLocationsAsync(IEnumerable<KeyValuePair<string, string>> inputParameters);
        Task<List<LocationSettings>>        GetLSettingsAsync(IEnumerable<KeyValuePair<string, string>> inputParameters);
        /// <summary>
        /// Returns the same LocationRoles type as GetLRolesAsync but takes one MDTLocationInfo
        /// model instead of key/value pairs.
        /// </summary>
        Task<List<LocationRoles>>           GetMDTLRolesAsync(MDTLocationInfo lModel);
        #endregion Locations endpoints

        #region MakeModels endpoints
        /// <summary>
        /// All five make/model methods share the MakeModelInfo input type.
        /// </summary>
        Task<List<MakeModelAdministrators>> GetMMAdminsAsync(MakeModelInfo mmModel);
        Task<List<MakeModelApplications>>   GetMMAppsAsync(MakeModelInfo mmModel);
        Task<List<MakeModelPackages>>       GetMMPackagesAsync(MakeModelInfo mmModel);
        Task<List<MakeModelRoles>>          GetMMRolesAsync(MakeModelInfo mmModel);
        Task<List<MakeModelSettings>>       GetMMSettingsAsync(MakeModelInfo mmModel);
        #endregion MakeModels endpoints

        #region Roles endpoints
        /// <summary>
        /// All four role methods take a plain list of strings instead of a model object.
        /// </summary>
        Task<List<RoleAdministrators>>      GetRAdminsAsync(List<string> rModel);
        Task<List<RoleApplications>>        GetRAppsAsync(List<string> rModel);
        Task<List<RolePackages>>            GetRPackagesAsync(List<string> rModel);
        Task<List<RoleSettings>>            GetRSettingsAsync(List<string> rModel);
        #endregion Roles endpoints
    }
}
