/*
 * Serves computer lookups for five record kinds (settings, packages, applications, administrators
 * and roles) as XML or JSON. Every action passes a request-method tag and a section name to
 * GetComputerInfoAsync. That method gathers identifying values from the query string or form and
 * hands them to the repository method for the section. It then maps the result to 200, 400, 404 or
 * 500. ParseParameter filters the raw request so that only four identifier keys with non-empty
 * values reach the repository, and a configuration flag read at construction decides whether bound
 * input is logged.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using MDTWebAPI.Entities;
using MDTWebAPI.Models;
using MDTWebAPI.Services;
namespace MDTWebAPI.Controllers
{
    /// <summary>
    /// [ApiController] makes ASP.NET Core answer 400 on its own when model binding leaves
    /// ModelState invalid, before any action body runs; Produces lets the Accept header choose
    /// between XML and JSON output.
    /// </summary>
    [ApiController, ApiVersion("1.0"), Produces("application/xml", "application/json")]
    public class ComputersController : ControllerBase
    {
        private readonly ILogger<ComputersController> _logger;
        /// <summary>
        /// Receives the identifier filter and returns one list of records per section; the
        /// controller never builds queries itself.
        /// </summary>
        private readonly IMDTRepository _repo;
        /// <summary>
        /// When true, each request's bound ComputerInfo is written to the information log before
        /// parsing.
        /// </summary>
        private readonly bool _logInputParameters;

        public ComputersController(ILogger<ComputersController> logger, IMDTRepository repo, IConfiguration config)
        {
            _logger = logger;
            _repo = repo;
            // bool.Parse accepts only "true" or "false" in any letter case; a missing
            // LogInputParameters key gives null and throws ArgumentNullException, other text
            // throws FormatException, so the controller cannot be constructed and no action runs.
            _logInputParameters = bool.Parse(config.GetSection("LogInputParameters").Value);
        }

        /// <summary>
        /// Answers GET api/v1.0/CSettings; the bound cModel is used only for logging, while the
        /// lookup keys are read again from the raw query string.
        /// </summary>
        [HttpGet("api/v{version:apiVersion}/CSettings"), ProducesResponseType(typeof(ComputerSettings), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> GetComputerSettingsAsync([FromQuery] ComputerInfo cModel)
        {
            // Example: ?SerialNumber=ABC123 yields the filter {SerialNumber: ABC123} and a list of
            // ComputerSettings, or 404 when the list is empty.
            var response = await GetComputerInfoAsync(cModel, "get", "CSettings");
            return response;
        }

        /// <summary>
        /// NonAction keeps this method out of routing, so no HTTP request reaches it directly; when
        /// called, it reads Request.Form, which throws on a request without a form content type,
        /// and the catch turns that into a 500.
        /// </summary>
        [NonAction, ProducesResponseType(typeof(ComputerSettings), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostComputerSettingsAsync([FromForm] ComputerInfo cModel)
        {
            var response = await GetComputerInfoAsync(cModel, "post", "CSettings");
            return response;
        }

        /// <summary>
        /// Same pipeline as CSettings; only the repository call and the list element type differ.
        /// </summary>
        [HttpGet("api/v{version:apiVersion}/CPackages"), ProducesResponseType(typeof(ComputerPackages), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> GetComputerPackagesAsync([FromQuery] ComputerInfo cModel)
        {
            var response = await GetComputerInfoAsync(cModel, "get", "CPackages");
            return response;
        }

        [NonAction, ProducesResponseType(typeof(ComputerPackages), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostComputerPackagesAsync([FromForm] ComputerInfo cModel)
        {
            var response = await GetComputerInfoAsync(cModel, "post", "CPackages");
            return response;
        }

        /// <summary>
        /// The ProducesResponseType attributes only describe possible responses for API
        /// documentation and do not change what is returned.
        /// </summary>
        [HttpGet("api/v{version:apiVersion}/CApps"), ProducesResponseType(typeof(ComputerApplications), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> GetComputerApplicationsAsync([FromQuery] ComputerInfo cModel)
        {
            var response = await GetComputerInfoAsync(cModel, "get", "CApps");
            return response;
        }

        [NonAction, ProducesResponseType(typeof(ComputerApplications), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostComputerApplicationsAsync([FromForm] ComputerInfo cModel)
        {
            var response = await GetComputerInfoAsync(cModel, "post", "CApps");
            return response;
        }

        [HttpGet("api/v{version:apiVersion}/CAdmins"), ProducesResponseType(typeof(ComputerAdministrators), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> GetComputerAdminsAsync([FromQuery] ComputerInfo cModel)
        {
            var response = await GetComputerInfoAsync(cModel, "get", "CAdmins");
            return response;
        }

        [NonAction, ProducesResponseType(typeof(ComputerAdministrators), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostComputerAdminsAsync([FromForm] ComputerInfo cModel)
        {
            var response = await GetComputerInfoAsync(cModel, "post", "CAdmins");
            return response;
        }

        [HttpGet("api/v{version:apiVersion}/CRoles"), ProducesResponseType(typeof(ComputerRoles), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> GetComputerRolesAsync([FromQuery] ComputerInfo cModel)
        {
            var response = await GetComputerInfoAsync(cModel, "get", "CRoles");
            return response;
        }

        [NonAction, ProducesResponseType(typeof(ComputerRoles), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostComputerRolesAsync([FromForm] ComputerInfo cModel)
        {
            var response = await GetComputerInfoAsync(cModel, "post", "CRoles");
            return response;
        }

        /// <summary>
        /// Both method and section are compared as exact, case-sensitive strings. An unrecognized
        /// method leaves the filter empty and ends in 400, and an unrecognized section also yields
        /// 400. Any exception thrown inside, including one from the repository, becomes a 500.
        /// </summary>
        private async Task<ActionResult> GetComputerInfoAsync(ComputerInfo cModel, string method, string section)
        {
            try
            {
                // Logging is skipped unless the flag was true at construction; when on, the
                // template captures the whole model, including every identifier value sent.
                if (_logInputParameters)
                {
                    _logger.LogInformation("Received parameters: {@model}", cModel);
                }

                // A new filter is built per request; keys are the accepted identifier names and
                // values the raw text sent.
                Dictionary<string, string> inputParameters = new();

                if (method == "get")
                {
                    // Request.Query holds each key once, with repeated values grouped under it, so
                    // Dictionary.Add in ParseParameter cannot meet a duplicate key.
                    foreach (var parameter in Request.Query)
                    {
                        ParseParameter(inputParameters, parameter);
                    }
                }
                else if (method == "post")
                {
                    foreach (var parameter in Request.Form)
                    {
                        ParseParameter(inputParameters, parameter);
                    }
                }

                // Reached when no accepted identifier was sent or all were blank; for example,
                // ?AssetTag=&Foo=1 keeps nothing and returns 400 without calling the repository.
                if (inputParameters.Count == 0)
                    return BadRequest();

                // Each case awaits one repository call and turns an empty list into 404, so a 200
                // always carries at least one record; a null list would throw on Count and end as
                // a 500.
                switch (section)
                {
                    case "CSettings":
                        List<ComputerSettings> settings = await _repo.GetCSettingsAsync(inputParameters);
                        if (settings.Count == 0)
                            return NotFound();

                        // Ok hands the list to output formatting, which serializes it as XML or
                        // JSON per content negotiation.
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
                    // The actions in this class pass only the five names above; any other value
                    // ends here with 400.
                    default:
                        return BadRequest();
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, without stack trace or inner exceptions,
                // and the client receives fixed text rather than the message.
                _logger.LogError("{Exception}", ex.Message);
                return StatusCode(StatusCodes.Status500InternalServerError, "Somthing went wrong on the server with your request. Please validate the input and try again.");
            }
        }

        /// <summary>
        /// Adds a query or form entry to the filter only when its key is exactly AssetTag, UUID,
        /// SerialNumber or MacAddress and its value is non-empty. The key match is case-sensitive,
        /// so assettag is dropped. All other entries are ignored without error.
        /// </summary>
        private static void ParseParameter(Dictionary<string, string> inputParameters, KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> parameter)
        {
            // StringValues converts to string here; several values for one key are joined with
            // commas (?UUID=a&UUID=b becomes "a,b"), and an empty value is skipped.
            if (!string.IsNullOrEmpty(parameter.Value))
            {
                if (parameter.Key == "AssetTag" || parameter.Key == "UUID" || parameter.Key == "SerialNumber" || parameter.Key == "MacAddress")
                {
                    // The same conversion applies, so a repeated key is stored as its comma-joined
                    // text.
                    inputParameters.Add(parameter.Key, parameter.Value);
                }
            }
        }
    }
}
