using Asp.Versioning;
using MDTWebAPI.Entities;
using MDTWebAPI.Models;
using MDTWebAPI.Services;
using Microsoft.AspNetCore.Mvc;

namespace MDTWebAPI.Controllers.v2;

/// <summary>
/// Version 2 endpoints for per-computer lookups. Each action only forwards its section key to
/// GetComputerInfoAsync, and content negotiation writes the response as XML or JSON.
/// </summary>
[ApiController]
[ApiVersion("2.0")]
[Produces("application/xml", "application/json")]
public class ComputersController(
    ILogger<ComputersController> logger,
    IMDTRepository repo,
    IConfiguration config) : ControllerBase
{
    private readonly ILogger<ComputersController> _logger = logger;
    private readonly IMDTRepository _repo = repo;
    /// <summary>
    /// A missing or empty setting means false. Any other value goes through bool.Parse, so text
    /// other than true or false (any case) throws while the controller is being built, before any
    /// action runs.
    /// </summary>
    private readonly bool _logInputParameters = !string.IsNullOrEmpty(config.GetSection("LogInputParameters").Value) ? bool.Parse(config.GetSection("LogInputParameters").Value!) : false;

    /// <summary>
    /// Get computer settings from the MDT Database
    /// </summary>
    /// <remarks>
    /// GET /CSettings
    ///             {        
    ///             {
    ///                 "AssetTag": "string",
    ///                 "UUID": "string",
    ///             }
    /// </remarks>
    /// <param name="cModel" example="[{ &quot;macAddress&quot;: [ &quot;A0:BE:F4:5D:87:09&quot; ],&quot;serialNumber&quot;: &quot;DWKS893&quot;}]">Please see the Computer Parameters for supported URL parameters and Computer Default Gateway for supported Default Gateway parameters.</param>
    /// <returns>Returns MDTWebAPI.Entities.ComputerSettings</returns>
    [HttpGet("api/v{version:apiVersion}/CSettings")]
    [ProducesResponseType(typeof(ComputerSettings), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
    [ProducesResponseType(StatusCodes.Status500InternalServerError)]
    public async Task<ActionResult> GetComputerSettingsAsync([FromQuery] ComputerInfo cModel)
    {
        // The section key must exactly match a case label in GetComputerInfoAsync; a key with no
        // matching case returns 400.
        return await GetComputerInfoAsync(cModel, "CSettings");
    }

    /// <summary>
    /// Get computer packages from the MDT Database
    /// </summary>
    /// <remarks>
    /// GET /CPackages
    ///             {        
    ///             {
    ///                 "AssetTag": "string",
    ///                 "UUID": "string",
    ///             }
    /// </remarks>
    /// <param name="cModel" example="[{ &quot;macAddress&quot;: [ &quot;A0:BE:F4:5D:87:09&quot; ],&quot;serialNumber&quot;: &quot;DWKS893&quot;}]">Please see the Computer Parameters for supported URL parameters and Computer Default Gateway for supported Default Gateway parameters.</param>
    /// <returns>Returns MDTWebAPI.Entities.ComputerPackages</returns>
    [HttpGet("api/v{version:apiVersion}/CPackages")]
    [ProducesResponseType(typeof(ComputerPackages), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
    [ProducesResponseType(StatusCodes.Status500InternalServerError)]
    public async Task<ActionResult> GetComputerPackagesAsync([FromQuery] ComputerInfo cModel)
    {
        return await GetComputerInfoAsync(cModel, "CPackages");
    }

    /// <summary>
    /// Get computer applications from the MDT Database
    /// </summary>
    /// <remarks>
    /// GET /CApps
    ///             {        
    ///             {
    ///                 "AssetTag": "string",
    ///                 "UUID": "string",
    ///             }
    /// </remarks>
    /// <param name="cModel" example="[{ &quot;macAddress&quot;: [ &quot;A0:BE:F4:5D:87:09&quot; ],&quot;serialNumber&quot;: &quot;DWKS893&quot;}]">Please see the Computer Parameters for supported URL parameters and Computer Default Gateway for supported Default Gateway parameters.</param>
    /// <returns>Returns MDTWebAPI.Entities.ComputerApplications</returns>
    [HttpGet("api/v{version:apiVersion}/CApps")]
    [ProducesResponseType(typeof(ComputerApplications), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
    [ProducesResponseType(StatusCodes.Status500InternalServerError)]
    public async Task<ActionResult> GetComputerApplicationsAsync([FromQuery] ComputerInfo cModel)
    {
        return await GetComputerInfoAsync(cModel, "CApps");
    }

    /// <summary>
    /// Get computer admins from the MDT Database
    /// </summary>
    /// <remarks>
    /// GET /CAdmins
    ///             {        
    ///             {
    ///                 "AssetTag": "string",
    ///                 "UUID": "string",
    ///             }
    /// </remarks>
    /// <param name="cModel" example="[{ &quot;macAddress&quot;: [ &quot;A0:BE:F4:5D:87:09&quot; ],&quot;serialNumber&quot;: &quot;DWKS893&quot;}]">Please see the Computer Parameters for supported URL parameters and Computer Default Gateway for supported Default Gateway parameters.</param>
    /// <returns>Returns MDTWebAPI.Entities.ComputerAdministrators</returns>
    [HttpGet("api/v{version:apiVersion}/CAdmins")]
    [ProducesResponseType(typeof(ComputerAdministrators), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
    [ProducesResponseType(StatusCodes.Status500InternalServerError)]
    public async Task<ActionResult> GetComputerAdminsAsync([FromQuery] ComputerInfo cModel)
    {
        return await GetComputerInfoAsync(cModel, "CAdmins");
    }

    /// <summary>
    /// Get computer roles from the MDT Database
    /// </summary>
    /// <remarks>
    /// GET /CRoles
    ///             {        
    ///             {
    ///                 "AssetTag": "string",
    ///                 "UUID": "string",
    ///             }
    /// </remarks>
    /// <param name="cModel" example="[{ &quot;macAddress&quot;: [ &quot;A0:BE:F4:5D:87:09&quot; ],&quot;serialNumber&quot;: &quot;DWKS893&quot;}]">Please see the Computer Parameters for supported URL parameters and Computer Default Gateway for supported Default Gateway parameters.</param>
    /// <returns>Returns MDTWebAPI.Entities.ComputerRoles</returns>
    [HttpGet("api/v{version:apiVersion}/CRoles")]
    [ProducesResponseType(typeof(ComputerRoles), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
    [ProducesResponseType(StatusCodes.Status500InternalServerError)]
    public async Task<ActionResult> GetComputerRolesAsync([FromQuery] ComputerInfo cModel)
    {
        return await GetComputerInfoAsync(cModel, "CRoles");
    }

    /// <summary>
    /// Shared pipeline for all computer actions: optional logging, then collecting identifiers,
    /// rejecting a request with none, and finally dispatching on section. Any exception along the
    /// way, including one from the repository, becomes a 500 with a fixed message.
    /// </summary>
    private async Task<ActionResult> GetComputerInfoAsync(ComputerInfo cModel, string section)
    {
        try
        {
            // Logs the whole bound model with structured destructuring, so every identifier the
            // client sent reaches the log while the setting is on.
            if (_logInputParameters)
                _logger.LogInformation("Received parameters: {@model}", cModel);

            List<KeyValuePair<string, string>> inputParameters = [];
            ParseModel(inputParameters, cModel);

            // Checked before any repository call. Only null fields are skipped, so a request
            // counts as long as at least one identifier or MAC entry is non-null.
            if (inputParameters.Count == 0)
            {
                return BadRequest();
            }

            // Every case follows the same rule: an empty result list gives 404, otherwise 200 with
            // the full list, even when several records match.
            switch (section)
            {
                case "CSettings":
                    List<ComputerSettings> settings = await _repo.GetCSettingsAsync(inputParameters);
                    if (settings.Count == 0)
                        return NotFound();
                    return Ok(settings);

                case "CPackages":
                    List<ComputerPackages> packages = await _repo.GetCPackagesAsync(inputParameters);
                    if (packages.Count == 0)
                        return NotFound();
                    return Ok(packages);

                case "CApps":
                    List<ComputerApplications> applications = await _repo.GetCAppsAsync(inputParameters);
                    if (applications.Count == 0)
                        return NotFound();
                    return Ok(applications);

                case "CAdmins":
                    List<ComputerAdministrators> administrators = await _repo.GetCAdminsAsync(inputParameters);
                    if (administrators.Count == 0)
                        return NotFound();
                    return Ok(administrators);

                case "CRoles":
                    List<ComputerRoles> roles = await _repo.GetCRolesAsync(inputParameters);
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

    /// <summary>
    /// Flattens the model into key/value pairs in a fixed order: SerialNumber, UUID, AssetTag, then
    /// one pair per MAC address. A list is used rather than a dictionary so the key MacAddress can
    /// repeat. Example: serialNumber=DWKS893 with macAddress=[m1, m2] yields three pairs,
    /// SerialNumber first, then MacAddress m1 and MacAddress m2.
    /// </summary>
    private static void ParseModel(List<KeyValuePair<string, string>> inputParameters, ComputerInfo cModel)
    {
        if (cModel.SerialNumber is not null)
        {
            KeyValuePair<string, string> parameter = new("SerialNumber", cModel.SerialNumber);
            inputParameters.Add(parameter);
        }
        if (cModel.UUID is not null)
        {
            KeyValuePair<string, string> parameter = new("UUID", cModel.UUID);
            inputParameters.Add(parameter);
        }
        if (cModel.AssetTag is not null)
        {
            KeyValuePair<string, string> parameter = new("AssetTag", cModel.AssetTag);
            inputParameters.Add(parameter);
        }
        if (cModel.MacAddress is not null)
        {
            // Duplicate addresses are kept as separate pairs, and an empty list adds nothing.
            foreach (string mac in cModel.MacAddress)
            {
                KeyValuePair<string, string> parameter = new("MacAddress", mac);
                inputParameters.Add(parameter);
            }
        }
    }
}
