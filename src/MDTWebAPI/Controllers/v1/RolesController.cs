using Asp.Versioning;
using MDTWebAPI.Entities;
using MDTWebAPI.Models;
using MDTWebAPI.Services;
using Microsoft.AspNetCore.Mvc;

namespace MDTWebAPI.Controllers.v1
{
    /// <summary>
    /// MDT Role Information provided by the MDT PowerShell module.
    /// Information can be retrieved using Computer, Location, or Make/Model parameters or a combination of them.
    /// </summary>
    [ApiController]
    [Produces("application/xml", "application/json")]
    [ApiVersion("1.0")]
    public class RolesController : ControllerBase
    {
        private readonly ILogger<RolesController> _logger;
        private readonly IMDTRepository _repo;
        private readonly bool _logInputParameters;

        /// <summary>
        /// MDT Role Information provided by the MDT PowerShell module.
        /// Information can be retrieved using Computer, Location, or Make/Model parameters or a combination of them.
        /// </summary>
        /// <param name="logger">The Logger</param>
        /// <param name="repo">The Repository</param>
        /// <param name="config">Appsettings</param>
        public RolesController(ILogger<RolesController> logger, IMDTRepository repo, IConfiguration config)
        {
            _logger = logger;
            _repo = repo;

            // The setting is read once for each controller instance. If it is missing or empty,
            // logging stays off. Any value that bool.Parse rejects throws here, before an action
            // runs.
            string? logInput = config.GetSection("LogInputParameters").Value;

            if (!string.IsNullOrEmpty(logInput))
                _logInputParameters = bool.Parse(logInput);
        }

        /// <summary>
        /// Returns MDT role settings information that are assigned to one or more roles.
        /// </summary>
        /// <param name="rModel">The Role Model</param>
        /// <param name="rModel.MDTRoleInfo.AssetTag">Computer: Lenovo Serial number</param>
        /// <param name="rModel.MDTRoleInfo.UUID">Computer: UUID</param>
        /// <param name="rModel.MDTRoleInfo.SerialNumber">Computer: Dell or HP Serial number</param>
        /// <param name="rModel.MDTRoleInfo.MacAddress">Computer: MAC</param>
        /// <param name="rModel.MDTRoleInfo.DefaultGateway">Location: One or more IP Addresses</param>
        /// <param name="rModel.MDTRoleInfo.Make">Make/Model: Computer Make</param>
        /// <param name="rModel.MDTRoleInfo.Model">Make/Model: Computer Model</param>
        [HttpPost("api/v{version:apiVersion}/RSettings")]
        [ProducesResponseType(typeof(RoleSettings), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostRoleSettingsAsync([FromForm] MDTRoleInfo rModel)
        {
            // The bound model is only logged. The lookup reads the raw form, so repeated keys and
            // key order are kept.
            var result = await GetRoleInfoAsync(rModel, "post", "RSettings");

            return result;
        }

        /// <summary>
        /// Returns MDT role package information that are assigned to one or more roles.
        /// </summary>
        /// <param name="rModel">The Role Model</param>
        /// <param name="rModel.MDTRoleInfo.AssetTag">Computer: Lenovo Serial number</param>
        /// <param name="rModel.MDTRoleInfo.UUID">Computer: UUID</param>
        /// <param name="rModel.MDTRoleInfo.SerialNumber">Computer: Dell or HP Serial number</param>
        /// <param name="rModel.MDTRoleInfo.MacAddress">Computer: MAC</param>
        /// <param name="rModel.MDTRoleInfo.DefaultGateway">Location: One or more IP Addresses</param>
        /// <param name="rModel.MDTRoleInfo.Make">Make/Model: Computer Make</param>
        /// <param name="rModel.MDTRoleInfo.Model">Make/Model: Computer Model</param>
        [HttpPost("api/v{version:apiVersion}/RPackages")]
        [ProducesResponseType(typeof(RolePackages), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostRolePackagesAsync([FromForm] MDTRoleInfo rModel)
        {
            var result = await GetRoleInfoAsync(rModel, "post", "RPackages");

            return result;
        }

        /// <summary>
        /// Returns MDT role application information that are assigned to one or more roles.
        /// </summary>
        /// <param name="rModel">The Role Model</param>
        /// <param name="rModel.MDTRoleInfo.AssetTag">Computer: Lenovo Serial number</param>
        /// <param name="rModel.MDTRoleInfo.UUID">Computer: UUID</param>
        /// <param name="rModel.MDTRoleInfo.SerialNumber">Computer: Dell or HP Serial number</param>
        /// <param name="rModel.MDTRoleInfo.MacAddress">Computer: MAC</param>
        /// <param name="rModel.MDTRoleInfo.DefaultGateway">Location: One or more IP Addresses</param>
        /// <param name="rModel.MDTRoleInfo.Make">Make/Model: Computer Make</param>
        /// <param name="rModel.MDTRoleInfo.Model">Make/Model: Computer Model</param>
        [HttpPost("api/v{version:apiVersion}/RApps")]
        [ProducesResponseType(typeof(RoleApplications), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostRoleAppsAsync([FromForm] MDTRoleInfo rModel)
        {
            var result = await GetRoleInfoAsync(rModel, "post", "RApps");

            return result;
        }

        /// <summary>
        /// Returns MDT role administrator information that are assigned to one or more roles.
        /// </summary>
        /// <param name="rModel">The Role Model</param>
        /// <param name="rModel.MDTRoleInfo.AssetTag">Computer: Lenovo Serial number</param>
        /// <param name="rModel.MDTRoleInfo.UUID">Computer: UUID</param>
        /// <param name="rModel.MDTRoleInfo.SerialNumber">Computer: Dell or HP Serial number</param>
        /// <param name="rModel.MDTRoleInfo.MacAddress">Computer: MAC</param>
        /// <param name="rModel.MDTRoleInfo.DefaultGateway">Location: One or more IP Addresses</param>
        /// <param name="rModel.MDTRoleInfo.Make">Make/Model: Computer Make</param>
        /// <param name="rModel.MDTRoleInfo.Model">Make/Model: Computer Model</param>
        [HttpPost("api/v{version:apiVersion}/RAdmins")]
        [ProducesResponseType(typeof(RoleAdministrators), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostRoleAdminsAsync([FromForm] MDTRoleInfo rModel)
        {
            var result = await GetRoleInfoAsync(rModel, "post", "RAdmins");

            return result;
        }

        /// <summary>
        /// Shared body of the four actions. "method" picks where the parameters come from, and
        /// "section" picks which role data is returned for the gathered roles.
        /// </summary>
        private async Task<ActionResult> GetRoleInfoAsync(MDTRoleInfo rModel, string method, string section)
        {
            MakeModelInfo mmInfo = new();
            List<string> roles = new();

            try
            {
                // This is off unless "LogInputParameters" is true, and it logs the whole bound
                // model.
                if (_logInputParameters)
                    _logger.LogInformation("Received parameters: {@model}", rModel);

                List<KeyValuePair<string, string>> computerParameters = new();
                MDTLocationInfo locationParameters = new();
                Dictionary<string, string> makemodelParameters = new();
                List<string> queryOrder = new();

                IEnumerable<KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues>> parameters;

                // Only the exact strings "get" and "post" select a source. Any other value leaves
                // no parameters, which ends in 400 below.
                if (method == "get")
                    parameters = Request.Query;
                else if (method == "post")
                    parameters = Request.Form;
                else
                    parameters = [];

                foreach (var parameter in parameters)
                    ParseParameter(computerParameters, locationParameters, makemodelParameters, queryOrder, parameter);

                // This check runs before any database call. Unknown keys, empty values or no
                // parameters at all give 400.
                if (computerParameters.Count == 0 && locationParameters.DefaultGateway.Count == 0 && makemodelParameters.Count == 0)
                    return BadRequest();

                // A make/model lookup needs both keys. Make alone or Model alone is 400, even when
                // computer or gateway keys are also present.
                if (queryOrder.Contains("MakeModel"))
                {
                    if (!makemodelParameters.TryGetValue("Make", out string? _Make) || !makemodelParameters.TryGetValue("Model", out string? _Model))
                        return BadRequest();

                    mmInfo.Make = _Make;
                    mmInfo.Model = _Model;
                }

                // Example: keys Make, Model, DefaultGateway, SerialNumber. Make/model gives Sales,
                // the gateway gives Lab and Shared, and the serial gives Office and Shared. The
                // roles are then Sales, Lab, Shared, Office.
                await GetRoles(computerParameters, locationParameters, mmInfo, queryOrder, roles);

                switch (section)
                {
                    case "RSettings":
                        List<RoleSettings> rSettings = await _repo.GetRSettingsAsync(roles);
                        // This also covers the case where no source produced any role, because the
                        // empty list still reaches the repository.
                        if (rSettings.Count == 0)
                            return NotFound();

                        return Ok(rSettings);

                    case "RPackages":
                        List<RolePackages> rPackages = await _repo.GetRPackagesAsync(roles);
                        if (rPackages.Count == 0)
                            return NotFound();

                        return Ok(rPackages);

                    case "RApps":
                        List<RoleApplications> rApps = await _repo.GetRAppsAsync(roles);
                        if (rApps.Count == 0)
                            return NotFound();

                        return Ok(rApps);

                    case "RAdmins":
                        List<RoleAdministrators> rAdmins = await _repo.GetRAdminsAsync(roles);
                        if (rAdmins.Count == 0)
                            return NotFound();

                        return Ok(rAdmins);

                    // Not reached from the four actions, which pass only the names above.
                    default:
                        return BadRequest();
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, not the stack trace. Every failure, database errors
                // included, turns into the same 500 text.
                _logger.LogError("{Exception}", ex.Message);
                
                // The tests match this sentence word for word, spelling included.
                return StatusCode(StatusCodes.Status500InternalServerError, "Somthing went wrong on the server with your request. Please validate the input and try again.");
            }
        }

        /// <summary>
        /// Sorts one request parameter into its source. Keys are compared case-sensitively and
        /// unknown keys are ignored. Each source is added to queryOrder once, when its first key
        /// appears, so queryOrder follows the request's key order.
        /// </summary>
        private static void ParseParameter(List<KeyValuePair<string, string>> computerParameters, MDTLocationInfo locationParameters, Dictionary<string, string> makemodelParameters, List<string> queryOrder, KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> parameter)
        {
            // An empty value is skipped as if the key were absent, so "SerialNumber=" counts as no
            // input.
            if (!String.IsNullOrEmpty(parameter.Value))
            {
                if (parameter.Key == "AssetTag" || parameter.Key == "UUID" || parameter.Key == "SerialNumber" || parameter.Key == "MacAddress")
                {
                    // Converting StringValues to string joins repeated values with commas, so a
                    // repeated computer key gives one entry such as "AA,BB".
                    KeyValuePair<string, string> cHolder = new(parameter.Key, parameter.Value!);
                    computerParameters.Add(cHolder);

                    if (!queryOrder.Contains("Computer"))
                        queryOrder.Add("Computer");
                }

                if (parameter.Key == "DefaultGateway")
                {
                    // Each gateway value is added separately, so two DefaultGateway values give
                    // two entries.
                    locationParameters.DefaultGateway.AddRange(parameter.Value!);

                    if (!queryOrder.Contains("DefaultGateway"))
                        queryOrder.Add("DefaultGateway");
                }

                if (parameter.Key == "Make" || parameter.Key == "Model")
                {
                                // A key appears once in the form collection, so Add never meets a
                                // duplicate key here.
                                makemodelParameters.Add(parameter.Key, parameter.Value!);

                    if (!queryOrder.Contains("MakeModel"))
                        queryOrder.Add("MakeModel");
                }

            }
        }

        /// <summary>
        /// Runs one repository query per source, in queryOrder. Roles are appended to the list in
        /// first-seen order, and nulls and repeats are dropped.
        /// </summary>
        private async Task GetRoles(List<KeyValuePair<string, string>> computerParameters, MDTLocationInfo locationParameters, MakeModelInfo mmInfo, List<string> queryOrder, List<string> roles)
        {
            foreach (string q in queryOrder)
            {
                switch (q)
                {
                    case "Computer":
                        List<ComputerRoles> cRoles = await _repo.GetCRolesAsync(computerParameters);

                        foreach (var cRole in cRoles)
                            if (cRole.Role != null && !roles.Contains(cRole.Role))
                                roles.Add(cRole.Role);
                        break;

                    case "DefaultGateway":
                        List<LocationRoles> lRoles = await _repo.GetMDTLRolesAsync(locationParameters);

                        foreach (var lRole in lRoles)
                            if (lRole.Role != null && !roles.Contains(lRole.Role))
                                roles.Add(lRole.Role);
                        break;

                    case "MakeModel":
                        List<MakeModelRoles> mmRoles = await _repo.GetMMRolesAsync(mmInfo);
                        foreach (var mmRole in mmRoles)
                            if (mmRole.Role != null && !roles.Contains(mmRole.Role))
                                roles.Add(mmRole.Role);
                        break;
                }
            }
        }
    }
}
