using Asp.Versioning;
using MDTWebAPI.Entities;
using MDTWebAPI.Models;
using MDTWebAPI.Services;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Mvc;

// Why does this file exist?
//
// This is the one place in this project where you will find all the different
// endpoints for the API related to role services. Having one "Controller"
// place for these APIs drastically reduces the number of source code files you
// need to keep track of and makes overall code management much easier in the
// long run.

namespace MDTWebAPI.Controllers
{
    #region Role endpoints
    /// <summary>
    /// Controller for all role related endpoints
    /// </summary>
    /// <param name="logger">Initial variable for logging</param>
    /// <param name="repo">Initial variable for services</param>
    /// <param name="config">Initial variable for configuration</param>
    [ApiController]
    [ApiVersion("1.0")]
    [Produces("application/xml", "application/json")]
    public class RolesController(ILogger<RolesController> logger, IMDTRepository repo, IConfiguration config) : ControllerBase
    {
        private readonly ILogger<RolesController> _logger = logger;
        private readonly IMDTRepository _repo = repo;
        /// <summary>
        /// bool.Parse accepts only "true" or "false" (any case), so a missing or other value throws
        /// when the controller is constructed, and every action fails.
        /// </summary>
        private readonly bool _logInputParameters = bool.Parse(config.GetSection("LogInputParameters").Value!);

        /// <summary>
        /// Used to retrieve role settings based on query parameters
        /// </summary>
        /// <remarks>
        /// Retrieves role settings in order of Computer, DefaultGateway, MakeModel
        /// </remarks>
        /// <param name="rModel">RoleInfo parameters</param>
        /// <returns>JSON array of RoleSettings</returns>
        /// <response code="200">Retrieved role settings</response>
        /// <response code="400">Malformed or missing parameters in request</response>
        /// <response code="401">You have no access</response>
        /// <response code="404">No role settings found</response>
        /// <response code="405">Method not allowed</response>
        /// <response code="500">Internal server error</response>
        [HttpGet("api/v{version:apiVersion}/RSettings")]
        [ProducesResponseType(typeof(RoleSettings), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> GetRoleSettingsAsync([FromQuery] MDTRoleInfo rModel)
        {
            // Each public action only picks the method string and section name. The shared helper
            // does all parsing and lookups.
            ActionResult response = await GetRoleInfoAsync(rModel, "get", "RSettings");
            return response;
        }

        /// <summary>
        /// Used to retrieve role settings based on query parameters
        /// </summary>
        /// <remarks>
        /// Retrieves role settings in order of Computer, DefaultGateway, MakeModel
        /// </remarks>
        /// <param name="rModel">RoleInfo parameters</param>
        /// <returns>JSON array of RoleSettings</returns>
        /// <response code="200">Retrieved role settings</response>
        /// <response code="400">Malformed or missing parameters in request</response>
        /// <response code="401">You have no access</response>
        /// <response code="404">No role settings found</response>
        /// <response code="405">Method not allowed</response>
        /// <response code="500">Internal server error</response>
        [NonAction]
        [ProducesResponseType(typeof(RoleSettings), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostRoleSettingsAsync([FromForm] MDTRoleInfo rModel)
        {
            // NonAction keeps this method out of routing, so it runs only when called directly. It
            // reads Request.Form rather than the query.
            ActionResult response = await GetRoleInfoAsync(rModel, "post", "RSettings");
            return response;
        }

        /// <summary>
        /// Used to retrieve role packages based on query parameters
        /// </summary>
        /// <remarks>
        /// Retrieves role packages in order of Computer, DefaultGateway, MakeModel
        /// </remarks>
        /// <param name="rModel">RoleInfo parameters</param>
        /// <returns>JSON array of RolePackages</returns>
        /// <response code="200">Retrieved role packages</response>
        /// <response code="400">Malformed or missing parameters in request</response>
        /// <response code="401">You have no access</response>
        /// <response code="404">No role packages found</response>
        /// <response code="405">Method not allowed</response>
        /// <response code="500">Internal server error</response>
        [HttpGet("api/v{version:apiVersion}/RPackages")]
        [ProducesResponseType(typeof(RolePackages), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> GetRolePackagesAsync([FromQuery] MDTRoleInfo rModel)
        {
            ActionResult response = await GetRoleInfoAsync(rModel, "get", "RPackages");
            return response;
        }

        /// <summary>
        /// Used to retrieve role packages based on query parameters
        /// </summary>
        /// <remarks>
        /// Retrieves role packages in order of Computer, DefaultGateway, MakeModel
        /// </remarks>
        /// <param name="rModel">RoleInfo parameters</param>
        /// <returns>JSON array of RolePackages</returns>
        /// <response code="200">Retrieved role packages</response>
        /// <response code="400">Malformed or missing parameters in request</response>
        /// <response code="401">You have no access</response>
        /// <response code="404">No role packages found</response>
        /// <response code="405">Method not allowed</response>
        /// <response code="500">Internal server error</response>
        [NonAction]
        [ProducesResponseType(typeof(RolePackages), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostRolePackagesAsync([FromForm] MDTRoleInfo rModel)
        {
            ActionResult response = await GetRoleInfoAsync(rModel, "post", "RPackages");
            return response;
        }

        /// <summary>
        /// Used to retrieve role applications based on query parameters
        /// </summary>
        /// <remarks>
        /// Retrieves role applications in order of Computer, DefaultGateway, MakeModel
        /// </remarks>
        /// <param name="rModel">RoleInfo parameters</param>
        /// <returns>JSON array of RoleApplications</returns>
        /// <response code="200">Retrieved role applications</response>
        /// <response code="400">Malformed or missing parameters in request</response>
        /// <response code="401">You have no access</response>
        /// <response code="404">No role applications found</response>
        /// <response code="405">Method not allowed</response>
        /// <response code="500">Internal server error</response>
        [HttpGet("api/v{version:apiVersion}/RApps")]
        [ProducesResponseType(typeof(RoleApplications), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> GetRoleAppsAsync([FromQuery] MDTRoleInfo rModel)
        {
            ActionResult response = await GetRoleInfoAsync(rModel, "get", "RApps");
            return response;
        }

        /// <summary>
        /// Used to retrieve role applications based on query parameters
        /// </summary>
        /// <remarks>
        /// Retrieves role applications in order of Computer, DefaultGateway, MakeModel
        /// </remarks>
        /// <param name="rModel">RoleInfo parameters</param>
        /// <returns>JSON array of RoleApplications</returns>
        /// <response code="200">Retrieved role applications</response>
        /// <response code="400">Malformed or missing parameters in request</response>
        /// <response code="401">You have no access</response>
        /// <response code="404">No role applications found</response>
        /// <response code="405">Method not allowed</response>
        /// <response code="500">Internal server error</response>
        [NonAction]
        [ProducesResponseType(typeof(RoleApplications), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostRoleAppsAsync([FromForm] MDTRoleInfo rModel)
        {
            ActionResult response = await GetRoleInfoAsync(rModel, "post", "RApps");
            return response;
        }

        /// <summary>
        /// Used to retrieve role administrators based on query parameters
        /// </summary>
        /// <remarks>
        /// Retrieves role administrators in order of Computer, DefaultGateway, MakeModel
        /// </remarks>
        /// <param name="rModel">RoleInfo parameters</param>
        /// <returns>JSON array of RoleAdministrators</returns>
        /// <response code="200">Retrieved role administrators</response>
        /// <response code="400">Malformed or missing parameters in request</response>
        /// <response code="401">You have no access</response>
        /// <response code="404">No role administrators found</response>
        /// <response code="405">Method not allowed</response>
        /// <response code="500">Internal server error</response>
        [HttpGet("api/v{version:apiVersion}/RAdmins")]
        [ProducesResponseType(typeof(RoleAdministrators), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> GetRoleAdminsAsync([FromQuery] MDTRoleInfo rModel)
        {
            ActionResult response = await GetRoleInfoAsync(rModel, "get", "RAdmins");
            return response;
        }

        /// <summary>
        /// Used to retrieve role administrators based on query parameters
        /// </summary>
        /// <remarks>
        /// Retrieves role administrators in order of Computer, DefaultGateway, MakeModel
        /// </remarks>
        /// <param name="rModel">RoleInfo parameters</param>
        /// <returns>JSON array of RoleAdministrators</returns>
        /// <response code="200">Retrieved role administrators</response>
        /// <response code="400">Malformed or missing parameters in request</response>
        /// <response code="401">You have no access</response>
        /// <response code="404">No role administrators found</response>
        /// <response code="405">Method not allowed</response>
        /// <response code="500">Internal server error</response>
        [NonAction]
        [ProducesResponseType(typeof(RoleAdministrators), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostRoleAdminsAsync([FromForm] MDTRoleInfo rModel)
        {
            ActionResult response = await GetRoleInfoAsync(rModel, "post", "RAdmins");
            return response;
        }

        /// <summary>
        /// method must be "get" or "post". Any other value parses nothing, and the empty-parameter
        /// check then returns 400.
        /// </summary>
        private async Task<ActionResult> GetRoleInfoAsync(MDTRoleInfo rModel, string method, string section)
        {
            // Initialize variables
            MakeModelInfo mmInfo = new();
            List<string> roles = [];

            try
            {
                // With the setting on, the whole bound model is written to the log as structured
                // data.
                if (_logInputParameters is true)
                {
                    _logger.LogInformation("Received parameters: {@model}", rModel);
                }

                // queryOrder records each group at the position of its first key in the request,
                // so lookups follow the order the caller sent. For example,
                // "?Make=X&Model=Y&SerialNumber=Z" yields MakeModel then Computer.
                var computerParameters = new Dictionary<string, string>();
                var locationParameters = new MDTLocationInfo();
                var makemodelParameters = new Dictionary<string, string>();
                var queryOrder = new List<string>();

                // Depending on which endpoint the initial call to this controller is coming in on, we need to check either HttpGet or HttpPost
                if (method == "get")
                {
                    // Keys are matched with ordinal == comparisons in ParseParameter, so
                    // "serialnumber" is ignored even though the query collection itself looks keys
                    // up case-insensitively. Lookups read this raw collection; rModel is used only
                    // for logging.
                    foreach (var parameter in Request.Query)
                    {
                        ParseParameter(computerParameters, locationParameters, makemodelParameters, queryOrder, parameter);
                    }
                }
                else if (method == "post")
                {
                    // Reading Request.Form throws when the request body is not form-encoded. That
                    // exception is caught below and becomes a 500, not a 400.
                    foreach (var parameter in Request.Form)
                    {
                        ParseParameter(computerParameters, locationParameters, makemodelParameters, queryOrder, parameter);
                    }
                }

                // If we don't have any parameters, return a Bad Request
                if (computerParameters.Count == 0 &&
                    locationParameters.DefaultGateway.Count == 0 &&
                    makemodelParameters.Count == 0)
                {
                    return BadRequest();
                }

                // Make/Model check
                if (queryOrder.Contains("MakeModel") is true)
                {
                    // Make and Model are only usable together; either one alone rejects the whole
                    // request, even if computer or gateway keys were also sent.
                    if (makemodelParameters.ContainsKey("Make") is false || makemodelParameters.ContainsKey("Model") is false)
                    {
                        return BadRequest();
                    }
                    else
                    {
                        // Both keys are known to exist here, so the indexer cannot throw.
                        mmInfo.Make = makemodelParameters["Make"];
                        mmInfo.Model = makemodelParameters["Model"];
                    }
                }

                // Return roles based on queryOrder
                await GetRoles(computerParameters, locationParameters, mmInfo, queryOrder, roles);

                // section must match one of these literals exactly. An unmatched value still runs
                // every role lookup above before returning 400.
                switch (section)
                {
                    case "RSettings":
                        List<RoleSettings> rsettings = await _repo.GetRSettingsAsync(roles);

                        // An empty result from the repository is reported as 404, not as an empty
                        // 200 array.
                        if (rsettings.Count == 0)
                        {
                            return NotFound();
                        }

                        return Ok(rsettings);
                    case "RPackages":
                        List<RolePackages> rpackages = await _repo.GetRPackagesAsync(roles);

                        if (rpackages.Count == 0)
                        {
                            return NotFound();
                        }

                        return Ok(rpackages);
                    case "RApps":
                        List<RoleApplications> rapps = await _repo.GetRAppsAsync(roles);

                        if (rapps.Count == 0)
                        {
                            return NotFound();
                        }

                        return Ok(rapps);
                    case "RAdmins":
                        List<RoleAdministrators> radmins = await _repo.GetRAdminsAsync(roles);

                        if (radmins.Count == 0)
                        {
                            return NotFound();
                        }

                        return Ok(radmins);
                    default:
                        return BadRequest();
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. The client always gets the same fixed
                // text, whatever failed.
                _logger.LogError("{Exception}", ex.Message);
                return StatusCode(StatusCodes.Status500InternalServerError, "Somthing went wrong on the server with your request. Please validate the input and try again.");
            }
        }

        private static void ParseParameter(Dictionary<string, string> computerParameters, MDTLocationInfo locationParameters, Dictionary<string, string> makemodelParameters, List<string> queryOrder, KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> parameter)
        {
            // StringValues converts to one comma-joined string here, so a repeated key such as
            // "?SerialNumber=a&SerialNumber=b" counts as non-empty and is stored as "a,b". Keys
            // sent with only empty values are skipped entirely.
            if (string.IsNullOrEmpty(parameter.Value) is false)
            {
                // These three key checks are independent ifs, but the key sets do not overlap, so
                // a parameter lands in at most one group.
                if (parameter.Key == "AssetTag" || parameter.Key == "UUID" || parameter.Key == "SerialNumber" || parameter.Key == "MacAddress")
                {
                    // Add computer information to computer dictionary
                    computerParameters.Add(parameter.Key, parameter.Value!);
                    // Several computer keys share one "Computer" entry, so the computer lookup
                    // runs once with all of them.
                    if (queryOrder.Contains("Computer") is false)
                    {
                        queryOrder.Add("Computer");
                    }
                }
                if (parameter.Key == "DefaultGateway")
                {
                    // Unlike the computer keys, AddRange walks each value separately, so
                    // "?DefaultGateway=a&DefaultGateway=b" adds two gateways rather than one
                    // joined string.
                    locationParameters.DefaultGateway.AddRange(parameter.Value!);
                    if (queryOrder.Contains("DefaultGateway") is false)
                    {
                        queryOrder.Add("DefaultGateway");
                    }
                }
                if (parameter.Key == "Make" || parameter.Key == "Model")
                {
                    makemodelParameters.Add(parameter.Key, parameter.Value!);
                    if (queryOrder.Contains("MakeModel") is false)
                    {
                        queryOrder.Add("MakeModel");
                    }
                }
            }
        }

        private async Task GetRoles(Dictionary<string, string> computerParameters, MDTLocationInfo locationParameters, MakeModelInfo mmInfo, List<string> queryOrder, List<string> roles)
        {
            // The roles list keeps each role once, in the position of the first group that
            // returned it. Null roles are dropped. Each lookup runs only when ParseParameter saw a
            // non-empty value for that group, so none of them receives empty input.
            foreach (var item in queryOrder)
            {
                switch (item)
                {
                    case "Computer":
                        // computerParameters holds only the keys the caller actually sent, from
                        // AssetTag, UUID, SerialNumber and MacAddress.
                        List<ComputerRoles> computers = await _repo.GetCRolesAsync(computerParameters);

                        foreach (ComputerRoles computer in computers)
                        {
                            if (computer.Role is not null)
                            {
                                if (roles.Contains(computer.Role) is false)
                                {
                                    roles.Add(computer.Role);
                                }
                            }
                        }
                        break;
                    case "DefaultGateway":
                        List<LocationRoles> locations = await _repo.GetMDTLRolesAsync(locationParameters);

                        foreach (LocationRoles location in locations)
                        {
                            if (location.Role is not null)
                            {
                                if (roles.Contains(location.Role) is false)
                                {
                                    roles.Add(location.Role);
                                }
                            }
                        }
                        break;
                    case "MakeModel":
                        List<MakeModelRoles> makeModels = await _repo.GetMMRolesAsync(mmInfo);

                        foreach (MakeModelRoles makeModel in makeModels)
                        {
                            if (makeModel.Role is not null)
                            {
                                if (roles.Contains(makeModel.Role) is false)
                                {
                                    roles.Add(makeModel.Role);
                                }
                            }
                        }
                        break;
                }
            }
        }
    }
    #endregion Role endpoints
}
