/*
 * Exposes six versioned POST endpoints that take form data identifying locations by default
 * gateway and return the matching records as XML or JSON. Each endpoint passes its bound
 * LocationInfo and a fixed section key to one shared helper. The helper optionally logs the input,
 * turns the model's DefaultGateway values into name/value pairs and dispatches on the key to the
 * matching repository query. Missing input gives 400, an empty result 404, and any exception is
 * logged and answered with a generic 500. Whether input is logged is read once from configuration
 * when the controller is built.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using MDTWebAPI.Entities;
using MDTWebAPI.Models;
using MDTWebAPI.Services;
using System.ComponentModel.DataAnnotations;

namespace MDTWebAPI.Controllers.v1
{
    [ApiController]
    [ApiVersion("1.0")]
    [Produces("application/xml", "application/json")]
    public class LocationsController : ControllerBase
    {
        private readonly ILogger<LocationsController> _logger;
        private readonly IMDTRepository _repo;
        /// <summary>
        /// Stays false unless the LogInputParameters setting is present and non-empty, and is only
        /// set in the constructor.
        /// </summary>
        private readonly bool _logInputParameters;

        public LocationsController(ILogger<LocationsController> logger, IMDTRepository repo, IConfiguration config)
        {
            _logger = logger;
            _repo = repo;

            // bool.Parse accepts only "true" or "false" (case-insensitive, surrounding whitespace
            // allowed) and throws on anything else, such as "1" or "yes", so such a value makes
            // building the controller fail.
            var logParametersSetting = config.GetSection("LogInputParameters").Value;
            if (!string.IsNullOrEmpty(logParametersSetting))
            {
                _logInputParameters = bool.Parse(logParametersSetting);
            }
        }

        [HttpPost("api/v{version:apiVersion}/Locations")]
        [ProducesResponseType(typeof(Entities.Locations), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostDefaultGatewayLocationsAsync([FromForm] LocationInfo lModel)
        {
            // The key passed here and by the other endpoints must match a case label in
            // GetLocationInfoAsync exactly, or the request falls to the default branch and gets
            // 400.
            return await GetLocationInfoAsync(lModel, "Locations");
        }

        [HttpPost("api/v{version:apiVersion}/LSettings")]
        [ProducesResponseType(typeof(Entities.LocationSettings), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostLocationSettingsAsync([FromForm] LocationInfo lModel)
        {
            return await GetLocationInfoAsync(lModel, "LSettings");
        }

        [HttpPost("api/v{version:apiVersion}/LPackages")]
        [ProducesResponseType(typeof(Entities.LocationPackages), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostLocationPackagesAsync([FromForm] LocationInfo lModel)
        {
            return await GetLocationInfoAsync(lModel, "LPackages");
        }

        [HttpPost("api/v{version:apiVersion}/LApps")]
        [ProducesResponseType(typeof(Entities.LocationApplications), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostLocationAppsAsync([FromForm] LocationInfo lModel)
        {
            return await GetLocationInfoAsync(lModel, "LApps");
        }

        [HttpPost("api/v{version:apiVersion}/LAdmins")]
        [ProducesResponseType(typeof(Entities.LocationAdministrators), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostLocationAdminsAsync([FromForm] LocationInfo lModel)
        {
            return await GetLocationInfoAsync(lModel, "LAdmins");
        }

        [HttpPost("api/v{version:apiVersion}/LRoles")]
        [ProducesResponseType(typeof(Entities.LocationRoles), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostLocationRolesAsync([FromForm] LocationInfo lModel)
        {
            return await GetLocationInfoAsync(lModel, "LRoles");
        }

        /// <summary>
        /// Shared pipeline behind all six endpoints: validate the input, query the repository
        /// chosen by section, and map the outcome to 200, 400, 404 or 500.
        /// </summary>
        private async Task<ActionResult> GetLocationInfoAsync(LocationInfo lModel, string section)
        {
            try
            {
                if (_logInputParameters)
                {
                    // Logs the whole bound model. This happens before validation, so even requests
                    // later rejected with 400 are logged when the flag is on.
                    _logger.LogInformation("Received parameters: {@model}", lModel);
                }

                var inputParameters = new List<KeyValuePair<string, string>>();
                // The model is flattened into repeated pairs, so gateways "A" and "B" become two
                // entries, both keyed "DefaultGateway", for the repository to filter on.
                ParseModel(inputParameters, lModel);

                // No pairs means no gateway value was supplied, so the request is rejected before
                // any repository call.
                if (inputParameters.Count == 0)
                {
                    return BadRequest();
                }

                // Every case follows the same rule: an empty list from the repository gives 404,
                // otherwise the list is returned with 200. The default branch is not reached from
                // the public endpoints, which all pass a known key.
                switch (section)
                {
                    case "Locations":
                        var locations = await _repo.GetLocationsAsync(inputParameters);
                        if (locations.Count == 0)
                        {
                            return NotFound();
                        }
                        return Ok(locations);
                    case "LSettings":
                        var lsettings = await _repo.GetLSettingsAsync(inputParameters);
                        if (lsettings.Count == 0)
                        {
                            return NotFound();
                        }
                        return Ok(lsettings);
                    case "LPackages":
                        var lpackages = await _repo.GetLPackagesAsync(inputParameters);
                        if (lpackages.Count == 0)
                        {
                            return NotFound();
                        }
                        return Ok(lpackages);
                    case "LApps":
                        var lapplications = await _repo.GetLAppsAsync(inputParameters);
                        if (lapplications.Count == 0)
                        {
                            return NotFound();
                        }
                        return Ok(lapplications);
                    case "LAdmins":
                        var ladministrators = await _repo.GetLAdminsAsync(inputParameters);
                        if (ladministrators.Count == 0)
                        {
                            return NotFound();
                        }
                        return Ok(ladministrators);
                    case "LRoles":
                        var lroles = await _repo.GetLRolesAsync(inputParameters);
                        if (lroles.Count == 0)
                        {
                            return NotFound();
                        }
                        return Ok(lroles);
                    default:
                        return BadRequest();
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is written, not the stack trace or exception type.
                _logger.LogError("{Exception}", ex.Message);

                // The client always gets the same fixed text, so no exception details appear in
                // the response body.
                return StatusCode(StatusCodes.Status500InternalServerError, "Somthing went wrong on the server with your request. Please validate the input and try again.");
            }
        }

        /// <summary>
        /// Appends to the caller's list rather than returning a new one, so the caller's empty-list
        /// check works on exactly what is added here.
        /// </summary>
        private static void ParseModel(List<KeyValuePair<string, string>> inputParameters, LocationInfo lModel)
        {
            // An empty DefaultGateway adds nothing and leads to the 400 in the caller. A null
            // DefaultGateway makes foreach throw, which the caller's catch turns into a 500.
            foreach (var value in lModel.DefaultGateway)
            {
                var pv = new KeyValuePair<string, string>("DefaultGateway", value);
                inputParameters.Add(pv);
            }
        }
    }
}
