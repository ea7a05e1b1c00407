using Asp.Versioning;
using MDTWebAPI.Entities;
using MDTWebAPI.Models;
using MDTWebAPI.Services;
using Microsoft.AspNetCore.Mvc;

namespace MDTWebAPI.Controllers.v2
{
    /// <summary>
    /// Version 2.0 controller for make/model lookups. Input binds from the query string, and the
    /// bound model goes to the repository unchanged, with no parameter list built here.
    /// </summary>
    [ApiController]
    [ApiVersion("2.0")]
    [Produces("application/xml", "application/json")]
    public class MakeModelController : ControllerBase
    {
        private readonly ILogger<MakeModelController> _logger;
        private readonly IMDTRepository _repo;
        /// <summary>
        /// Remains false unless the LogInputParameters setting is present and non-empty.
        /// </summary>
        private readonly bool _logInputParameters;

        /// <summary>
        /// Custom controller for the v2 MDTWebAPI, providing access to database make/model information tables.
        /// </summary>
        /// <param name="logger">Injected ILogger object for console logging</param>
        /// <param name="repo">Injected service dependency.</param>
        /// <param name="config">Injected IConfiguration appsettings.json reference</param>
        public MakeModelController(ILogger<MakeModelController> logger, IMDTRepository repo, IConfiguration config)
        {
            _logger = logger;
            _repo = repo;
            // A missing key yields a null Value. Null and empty both leave input logging off.
            string? logInputs = config.GetSection("LogInputParameters").Value;
            if (!String.IsNullOrEmpty(logInputs))
            {
                // Only "true" or "false", in any case, parse. Other text throws FormatException,
                // which stops construction of this controller.
                _logInputParameters = bool.Parse(logInputs);
            }
        }

        // Start of API Endpoints

        /// <summary>
        /// API v2 only: Get MM Settings entries from database. Model property is required, Make property is optional.
        /// </summary>
        /// <param name="mmModel">The MDTWebAPI.Models, MakeModelInfo class object passed to method as model</param>
        [HttpGet("api/v{version:apiVersion}/MMSettings")]
        [ProducesResponseType(typeof(MakeModelSettings), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> GetMakeModelSettingsAsync([FromQuery]MakeModelInfo mmModel)
        {
            // The section string must match a case label in GetMMInfoAsync exactly, or the request
            // falls to the default branch and returns 400.
            return await GetMMInfoAsync(mmModel, "MMSettings");
        }

        /// <summary>
        /// API v2 only: Get MM Packages entries from database. Model property is required, Make property is optional.
        /// </summary>
        /// <param name="mmModel">The MDTWebAPI.Models, MakeModelInfo class object passed to method as model</param>
        [HttpGet("api/v{version:apiVersion}/MMPackages")]
        [ProducesResponseType(typeof(MakeModelPackages), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> GetMakeModelPackagesAsync([FromQuery]MakeModelInfo mmModel)
        {
            return await GetMMInfoAsync(mmModel, "MMPackages");
        }

        /// <summary>
        /// API v2 only: Get  MM Applications entries from database. Model property is required, Make property is optional.
        /// </summary>
        /// <param name="mmModel">The MDTWebAPI.Models, MakeModelInfo class object passed to method as model</param>
        [HttpGet("api/v{version:apiVersion}/MMApps")]
        [ProducesResponseType(typeof(MakeModelApplications), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> GetMakeModelAppsAsync([FromQuery]MakeModelInfo mmModel)
        {
            return await GetMMInfoAsync(mmModel, "MMApps");
        }

        /// <summary>
        /// API v2 only: Get MM Administrators entries from database. Model property is required, Make property is optional.
        /// </summary>
        /// <param name="mmModel">The MDTWebAPI.Models, MakeModelInfo class object passed to method as model</param>
        [HttpGet("api/v{version:apiVersion}/MMAdmins")]
        [ProducesResponseType(typeof(MakeModelAdministrators), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> GetMakeModelAdminsAsync([FromQuery]MakeModelInfo mmModel)
        {
            return await GetMMInfoAsync(mmModel, "MMAdmins");
        }

        /// <summary>
        /// API v2 only: Get MM Roles entries from database. Model property is required, Make property is optional.
        /// </summary>
        /// <param name="mmModel">The MDTWebAPI.Models, MakeModelInfo class object passed to method as model</param>
        [HttpGet("api/v{version:apiVersion}/MMRoles")]
        [ProducesResponseType(typeof(MakeModelRoles), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> GetMakeModelRolesAsync([FromQuery]MakeModelInfo mmModel)
        {
            return await GetMMInfoAsync(mmModel, "MMRoles");
        }

        // Start of IController Methods

        private async Task<ActionResult> GetMMInfoAsync(MakeModelInfo mmModel, string section)
        {
            try
            {
                if (_logInputParameters)
                {
                    // The whole bound model is passed as the log argument, so both Make and Model
                    // values appear when logging is enabled.
                    _logger.LogInformation("Received parameters: {@model}", mmModel);
                }

                // Each case returns directly, so no section ever runs another section's query.
                switch (section)
                {
                    case "MMSettings":
                        List<MakeModelSettings> mms = await _repo.GetMMSettingsAsync(mmModel);

                        // An empty list maps to 404 instead of 200 with an empty body. A null list
                        // would throw on Count and be reported as 500.
                        if (mms.Count == 0)
                        {
                            return NotFound(); // 404
                        }
                        else
                        {
                            return Ok(mms); // 200
                        }

                    case "MMPackages":
                        List<MakeModelPackages> mmps = await _repo.GetMMPackagesAsync(mmModel);

                        if (mmps.Count == 0)
                        {
                            return NotFound(); // 404
                        }
                        else
                        {
                            return Ok(mmps); // 200
                        }

                    case "MMApps":
                        List<MakeModelApplications> mmas = await _repo.GetMMAppsAsync(mmModel);

                        if (mmas.Count == 0)
                        {
                            return NotFound(); // 404
                        }
                        else
                        {
                            return Ok(mmas); // 200
                        }

                    case "MMAdmins":
                        List<MakeModelAdministrators> mmads = await _repo.GetMMAdminsAsync(mmModel);

                        if (mmads.Count == 0)
                        {
                            return NotFound(); // 404
                        }
                        else
                        {
                            return Ok(mmads); // 200
                        }

                    case "MMRoles":
                        List<MakeModelRoles> mmrs = await _repo.GetMMRolesAsync(mmModel);

                        if (mmrs.Count == 0)
                        {
                            return NotFound(); // 404
                        }
                        else
                        {
                            return Ok(mmrs); // 200
                        }

                    // Reached only if an endpoint passes a section with no matching case.
                    default:
                        return BadRequest(); // 400
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. The response body is fixed text with no
                // exception details.
                _logger.LogError("{Exception}", ex.Message);
                return StatusCode(StatusCodes.Status500InternalServerError, "Somthing went wrong on the server with your request. Please validate the input and try again."); // 500
            }
        }
    }
}
