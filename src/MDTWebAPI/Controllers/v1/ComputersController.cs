/*
 * Exposes five versioned POST endpoints that bind computer identifiers from form data and return
 * matching rows from the repository. Each endpoint passes a fixed section key to
 * GetComputerInfoAsync. That method optionally logs the model and turns its non-null identifiers
 * into key/value pairs through ParseModel. It rejects a request that has none, then runs the
 * repository query chosen by the section key. An empty result becomes 404 and a non-empty one 200
 * with the list, while any exception is logged and answered with 500. The logger, repository and
 * log flag are set once in the constructor and only read afterwards.
 */
using Asp.Versioning;
using MDTWebAPI.Entities;
using MDTWebAPI.Models;
using MDTWebAPI.Services;
using Microsoft.AspNetCore.Mvc;

namespace MDTWebAPI.Controllers.v1
{
    [ApiController]
    [ApiVersion("1.0")]
    [Produces("application/xml", "application/json")]
    public class ComputersController : ControllerBase
    {
        private readonly ILogger<ComputersController> _logger;
        private readonly IMDTRepository _repo;
        /// <summary>
        /// Stays false unless the LogInputParameters setting is present and parses as true.
        /// </summary>
        private readonly bool _logInputParameters;

        /// <summary>
        /// Initializes a new instance of the <see cref="ComputersController"/> class.
        /// </summary>
        /// <param name="logger">Injected ILogger object for console logging</param>
        /// <param name="repo">Injected service dependency.</param>
        /// <param name="config">Injected IConfiguration appsettings.json reference</param>
        public ComputersController(ILogger<ComputersController> logger, IMDTRepository repo, IConfiguration config)
        {
            _logger = logger;
            _repo = repo;
            // A missing or empty setting leaves the flag false. Any value bool.Parse cannot read,
            // such as "yes", throws here, so the controller cannot be constructed and the request
            // fails before reaching an action.
            string? logInputs = config.GetSection("LogInputParameters").Value;
            if (!String.IsNullOrEmpty(logInputs))
            {
                _logInputParameters = bool.Parse(logInputs);
            }
        }

        // Start of API Endpoints

        /// <summary>
        /// API v1: Get Computer Settings entries from database. Any single MDT object property is required.
        /// </summary>
        /// <param name="cModel">The MDTWebAPI.Models, MDTComputerInfo class object passed to method as model</param>
        [HttpPost("api/v{version:apiVersion}/CSettings")]
        [ProducesResponseType(typeof(ComputerSettings), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostComputerSettingsAsync([FromForm]MDTComputerInfo cModel)
        {
            // The section string must match a case label in GetComputerInfoAsync exactly.
            // Otherwise the switch falls to its default branch and the caller gets 400 for a valid
            // request.
            return await GetComputerInfoAsync(cModel, "CSettings");
        }

        /// <summary>
        /// API v1: Get Computer Packages entries from database. Any single MDT object property is required.
        /// </summary>
        /// <param name="cModel">The MDTWebAPI.Models, MDTComputerInfo class object passed to method as model</param>
        [HttpPost("api/v{version:apiVersion}/CPackages")]
        [ProducesResponseType(typeof(ComputerPackages), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostComputerPackagesAsync([FromForm]MDTComputerInfo cModel)
        { 
            // Same flow as the other endpoints; only the section key and documented response type
            // differ.
            return await GetComputerInfoAsync(cModel, "CPackages");
        }

        /// <summary>
        /// API v1: Get Computer Applications entries from database. Any single MDT object property is required.
        /// </summary>
        /// <param name="cModel">The MDTWebAPI.Models, MDTComputerInfo class object passed to method as model</param>
        [HttpPost("api/v{version:apiVersion}/CApps")]
        [ProducesResponseType(typeof(ComputerApplications), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostComputerApplicationsAsync([FromForm]MDTComputerInfo cModel) 
        { 
            return await GetComputerInfoAsync(cModel, "CApps");
        }

        /// <summary>
        /// API v1: Get Computer Administrators entries from database. Any single MDT object property is required.
        /// </summary>
        /// <param name="cModel">The MDTWebAPI.Models, MDTComputerInfo class object passed to method as model</param>
        [HttpPost("api/v{version:apiVersion}/CAdmins")]
        [ProducesResponseType(typeof(ComputerAdministrators), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostComputerAdminsAsync([FromForm]MDTComputerInfo cModel)
        {
            return await GetComputerInfoAsync(cModel, "CAdmins");
        }

        /// <summary>
        /// API v1: Get Computer Roles entries from database. Any single MDT object property is required.
        /// </summary>
        /// <param name="cModel">The MDTWebAPI.Models, MDTComputerInfo class object passed to method as model</param>
        [HttpPost("api/v{version:apiVersion}/CRoles")]
        [ProducesResponseType(typeof(ComputerRoles), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostComputerRolesAsync([FromForm] MDTComputerInfo cModel)
        {
            return await GetComputerInfoAsync(cModel, "CRoles");
        }

        // Start of IController Methods

        private async Task<ActionResult> GetComputerInfoAsync(MDTComputerInfo cModel, string section)
        {
            try
            {
                // The {@model} placeholder destructures the whole bound object, so every
                // identifier the client sent is written to the log while the flag is on.
                if (_logInputParameters)
                {
                    _logger.LogInformation("Received parameters: {@model}", cModel);
                }

                // Built fresh for each request and filled by ParseModel in a fixed order:
                // SerialNumber, UUID, AssetTag, then MacAddress.
                List<KeyValuePair<string, string>> inputParameters = [];
                ParseModel(inputParameters, cModel);

                // This check runs before any repository call. For example, an empty form binds all
                // four properties as null, leaves Count at 0 and returns 400. A property sent as
                // an empty string can still pass, since ParseModel checks only for null.
                if (inputParameters.Count == 0)
                {
                    return BadRequest(); // 400
                }

                // Every case returns from inside its branch, so no break statements are needed. A
                // new section needs both a case here and an endpoint passing the same key.
                switch(section)
                {
                    case "CSettings":
                        List<ComputerSettings> cs = await _repo.GetCSettingsAsync(inputParameters);

                        // A query that matches no rows is reported as 404 rather than as an empty
                        // 200 list. Each case below uses the same rule.
                        if (cs.Count == 0)
                        {
                            return NotFound(); // 404
                        }
                        else
                        {
                            return Ok(cs); // 200
                        }

                    case "CPackages":
                        List<ComputerPackages> cps = await _repo.GetCPackagesAsync(inputParameters);

                        if (cps.Count == 0)
                        {
                            return NotFound(); // 404
                        }
                        else
                        {
                            return Ok(cps); // 200
                        }

                    case "CApps":
                        List<ComputerApplications> cas = await _repo.GetCAppsAsync(inputParameters);

                        if (cas.Count == 0)
                        {
                            return NotFound(); // 404
                        }
                        else
                        {
                            return Ok(cas); // 200
                        }
                        

                    case "CAdmins":
                        List<ComputerAdministrators> cads = await _repo.GetCAdminsAsync(inputParameters);

                        if (cads.Count == 0)
                        {
                            return NotFound(); // 404
                        }
                        else
                        {
                            return Ok(cads); // 200
                        }
                        

                    case "CRoles":
                        List<ComputerRoles> crs = await _repo.GetCRolesAsync(inputParameters);

                        if (crs.Count == 0)
                        {
                            return NotFound(); // 404
                        }
                        else
                        {
                            return Ok(crs); // 200
                        }

                    // The client cannot choose the section, so this branch is reached only when an
                    // endpoint passes a key that has no case above.
                    default:
                        return BadRequest(); // 400
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, without the stack trace. The client
                // receives a fixed text rather than any exception detail.
                _logger.LogError("{Exception}", ex.Message);
                return StatusCode(StatusCodes.Status500InternalServerError, "Somthing went wrong on the server with your request. Please validate the input and try again."); // 500
            }
        }

        /// <summary>
        /// Adds one pair per non-null identifier, keyed by the property name. For example, a form
        /// with SerialNumber and MacAddress set yields two pairs, with SerialNumber first. Every
        /// identifier the client supplies is handed to the repository together.
        /// </summary>
        private static void ParseModel(List<KeyValuePair<string, string>> inputParameters, MDTComputerInfo cModel)
        {
            if (cModel.SerialNumber != null)
            {
                KeyValuePair<string, string> sn = new("SerialNumber", cModel.SerialNumber);
                inputParameters.Add(sn);
            }

            if (cModel.UUID != null)
            {
                KeyValuePair<string, string> uuid = new("UUID", cModel.UUID);
                inputParameters.Add(uuid);
            }

            if (cModel.AssetTag != null)
            {
                KeyValuePair<string, string> at = new("AssetTag", cModel.AssetTag);
                inputParameters.Add(at);
            }

            if (cModel.MacAddress != null) // Must use [FromForm] with ':' MAC delimiter
            {
                // The address string is passed on exactly as bound; no delimiter or case changes
                // are made here.
                KeyValuePair<string, string> ma = new("MacAddress", cModel.MacAddress);
                inputParameters.Add(ma);
            }
        }
    }
}
