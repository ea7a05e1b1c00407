using Asp.Versioning;
using MDTWebAPI.Entities;
using MDTWebAPI.Models;
using MDTWebAPI.Services;
using Microsoft.AspNetCore.Mvc;

namespace MDTWebAPI.Controllers.v2;

/// <summary>
/// Version 2 endpoints for lookups keyed by default gateway. Each action only forwards its section
/// key to GetLocationInfoAsync, and content negotiation writes the response as XML or JSON.
/// </summary>
[ApiController]
[ApiVersion("2.0")]
[Produces("application/xml", "application/json")]
public class LocationsController(
    ILogger<LocationsController> logger,
    IMDTRepository repo,
    IConfiguration config) : ControllerBase
{
    private readonly ILogger<LocationsController> _logger = logger;
    private readonly IMDTRepository _repo = repo;
    /// <summary>
    /// A missing or empty setting means false. Any other value goes through bool.Parse, so text
    /// other than true or false (any case) throws while the controller is constructed.
    /// </summary>
    private readonly bool _logInputParameters = !string.IsNullOrEmpty(config.GetSection("LogInputParameters").Value) ? bool.Parse(config.GetSection("LogInputParameters").Value!) : false;


    /// <summary>
    /// Get Locations from the MDT Database
    /// </summary>
    /// <remarks>
    /// GET /Locations
    ///                 {
    ///                    "ID": 15,
    ///                    "Description": "Headquarters",
    ///                    "DefaultGateway": "192.168.1.1"
    ///                 }
    /// </remarks>
    /// <param name="lModel" example="[{ &quot;defaultGateway&quot;: [ &quot;192.168.1.1&quot;]}]">Please see the Location Parameters for supported URL parameters encapsulated in a json array, as shown in the example.</param>
    /// <returns>Returns MDTWebAPI.Entities.Locations </returns>
    [HttpGet("api/v{version:apiVersion}/Locations")]
    [ProducesResponseType(typeof(Locations), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
    [ProducesResponseType(StatusCodes.Status500InternalServerError)]
    public async Task<ActionResult> GetDefaultGatewayLocationsAsync([FromQuery] LocationInfo lModel)
    {
        // The section key must exactly match a case label in GetLocationInfoAsync; a key with no
        // matching case returns 400.
        return await GetLocationInfoAsync(lModel, "Locations");
    }

    /// <summary>
    /// Get Location Settings from the MDT Database
    /// </summary>
    /// <remarks>
    /// GET /LSettings
    ///                 {
    ///                    "DefaultGateway": "192.168.1.1"
    ///                 }
    /// </remarks>
    /// <param name="lModel" example="[{ &quot;defaultGateway&quot;: [ &quot;192.168.1.1&quot;]}]">Please see the Location Parameters for supported URL parameters encapsulated in a json array, as shown in the example.</param>
    /// <returns>Returns MDTWebAPI.Entities.LocationSettings</returns>
    [HttpGet("api/v{version:apiVersion}/LSettings")]
    [ProducesResponseType(typeof(LocationSettings), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
    [ProducesResponseType(StatusCodes.Status500InternalServerError)]
    public async Task<ActionResult> GetLocationSettingsAsync([FromQuery] LocationInfo lModel)
    {
        return await GetLocationInfoAsync(lModel, "LSettings");
    }

    /// <summary>
    /// Get Location Packages from the MDT Database
    /// </summary>
    /// <remarks>
    /// GET /LPackages
    ///                 {
    ///                    "DefaultGateway": "192.168.1.1"
    ///                 }
    /// </remarks>
    /// <param name="lModel" example="[{ &quot;defaultGateway&quot;: [ &quot;192.168.1.1&quot;]}]">Please see the Location Parameters for supported URL parameters encapsulated in a json array, as shown in the example.</param>
    /// <returns>Returns MDTWebAPI.Entities.LocationPackages</returns>
    [HttpGet("api/v{version:apiVersion}/LPackages")]
    [ProducesResponseType(typeof(LocationPackages), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
    [ProducesResponseType(StatusCodes.Status500InternalServerError)]
    public async Task<ActionResult> GetLocationPackagesAsync([FromQuery] LocationInfo lModel)
    {
        return await GetLocationInfoAsync(lModel, "LPackages");
    }

    /// <summary>
    /// Get Location Applications from the MDT Database
    /// </summary>
    /// <remarks>
    /// GET /LApps
    ///                 {
    ///                    "DefaultGateway": "192.168.1.1"
    ///                 }
    /// </remarks>
    /// <param name="lModel" example="[{ &quot;defaultGateway&quot;: [ &quot;192.168.1.1&quot;]}]">Please see the Location Parameters for supported URL parameters encapsulated in a json array, as shown in the example.</param>
    /// <returns>Returns MDTWebAPI.Entities.LocationApplications</returns>
    [HttpGet("api/v{version:apiVersion}/LApps")]
    [ProducesResponseType(typeof(LocationApplications), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
    [ProducesResponseType(StatusCodes.Status500InternalServerError)]
    public async Task<ActionResult> GetLocationAppsAsync([FromQuery] LocationInfo lModel)
    {
        return await GetLocationInfoAsync(lModel, "LApps");
    }

    /// <summary>
    /// Get Location Administrators from the MDT Database
    /// </summary>
    /// <remarks>
    /// GET /LAdmins
    ///                 {
    ///                    "DefaultGateway": "192.168.1.1"
    ///                 }
    /// </remarks>
    /// <param name="lModel" example="[{ &quot;defaultGateway&quot;: [ &quot;192.168.1.1&quot;]}]">Please see the Location Parameters for supported URL parameters encapsulated in a json array, as shown in the example.</param>
    /// <returns>Returns MDTWebAPI.Entities.LocationAdministrators</returns>
    [HttpGet("api/v{version:apiVersion}/LAdmins")]
    [ProducesResponseType(typeof(LocationAdministrators), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
    [ProducesResponseType(StatusCodes.Status500InternalServerError)]
    public async Task<ActionResult> GetLocationAdminsAsync([FromQuery] LocationInfo lModel)
    {
        return await GetLocationInfoAsync(lModel, "LAdmins");
    }

    /// <summary>
    /// Get Location Roles from the MDT Database
    /// </summary>
    /// <remarks>
    /// GET /LRoles
    ///                 {
    ///                    "DefaultGateway": "192.168.1.1"
    ///                 }
    /// </remarks>
    /// <param name="lModel" example="[{ &quot;defaultGateway&quot;: [ &quot;192.168.1.1&quot;]}]">Please see the Location Parameters for supported URL parameters encapsulated in a json array, as shown in the example.</param>
    /// <returns>Returns MDTWebAPI.Entities.LocationRoles</returns>
    [HttpGet("api/v{version:apiVersion}/LRoles")]
    [ProducesResponseType(typeof(LocationRoles), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
    [ProducesResponseType(StatusCodes.Status500InternalServerError)]
    public async Task<ActionResult> GetLocationRolesAsync([FromQuery] LocationInfo lModel)
    {
        return await GetLocationInfoAsync(lModel, "LRoles");
    }

    /// <summary>
    /// Shared pipeline for all location actions: optional logging, then collecting gateways,
    /// rejecting a request with none, and finally dispatching on section. Any exception, including
    /// one from the repository, is turned into a 500 with a fixed message.
    /// </summary>
    private async Task<ActionResult> GetLocationInfoAsync(LocationInfo lModel, string section)
    {
        try
        {
            // Logs the whole bound model with structured destructuring, so the gateways the client
            // sent reach the log while the setting is on.
            if (_logInputParameters)
                _logger.LogInformation("Received parameters: {@model}", lModel);

            List<KeyValuePair<string, string>> inputParameters = [];
            ParseModel(inputParameters, lModel);

            // With this model the list is empty only when DefaultGateway has no entries. An empty
            // gateway list therefore returns 400 before the repository is called.
            if (inputParameters.Count == 0)
            {
                return BadRequest();
            }

            // Every case follows the same rule: an empty result list gives 404, otherwise 200 with
            // the full list, even when several records match.
            switch (section)
            {
                case "Locations":
                    List<Locations> locations = await _repo.GetLocationsAsync(inputParameters);
                    if (locations.Count == 0)
                        return NotFound();
                    return Ok(locations);

                case "LSettings":
                    List<LocationSettings> settings = await _repo.GetLSettingsAsync(inputParameters);
                    if (settings.Count == 0)
                        return NotFound();
                    return Ok(settings);

                case "LPackages":
                    List<LocationPackages> packages = await _repo.GetLPackagesAsync(inputParameters);
                    if (packages.Count == 0)
                        return NotFound();
                    return Ok(packages);

                case "LApps":
                    List<LocationApplications> applications = await _repo.GetLAppsAsync(inputParameters);
                    if (applications.Count == 0)
                        return NotFound();
                    return Ok(applications);

                case "LAdmins":
                    List<LocationAdministrators> administrators = await _repo.GetLAdminsAsync(inputParameters);
                    if (administrators.Count == 0)
                        return NotFound();
                    return Ok(administrators);

                case "LRoles":
                    List<LocationRoles> roles = await _repo.GetLRolesAsync(inputParameters);
                    if (roles.Count == 0)
                        return NotFound();
                    return Ok(roles);

                // The actions above never reach this, since each passes a listed key. It only
                // applies to an action whose key has no case.
                default:
                    return BadRequest();
            }
        }
        catch (Exception ex)
        {
            // Only the message is logged, not the stack trace, and the client gets a fixed text
            // instead of exception details.
            _logger.LogError("{Exception}", ex.Message);
            return StatusCode(StatusCodes.Status500InternalServerError, "Somthing went wrong on the server with your request. Please validate the input and try again.");
        }
    }

    private static void ParseModel(List<KeyValuePair<string, string>> inputParameters, LocationInfo lModel)
    {
        foreach (string gateway in lModel.DefaultGateway)
        {
            KeyValuePair<string, string> parameter = new("DefaultGateway", gateway);
            inputParameters.Add(parameter);
        }
    }
}
