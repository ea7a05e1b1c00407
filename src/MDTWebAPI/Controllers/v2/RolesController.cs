using Asp.Versioning;
using MDTWebAPI.Entities;
using MDTWebAPI.Models;
using MDTWebAPI.Services;
using Microsoft.AspNetCore.Mvc;

namespace MDTWebAPI.Controllers.v2
{
    /// <summary>
    /// Version 2.0 controller for role lookups, bound from the query string. Only the Role value of
    /// the bound model is ever sent to the repository.
    /// </summary>
    [ApiController]
    [ApiVersion("2.0")]
    [Produces("application/xml", "application/json")]
    public class RolesController : ControllerBase
    {
        private readonly ILogger<RolesController> _logger;
        private readonly IMDTRepository _repo;
        /// <summary>
        /// Remains false unless the LogInputParameters setting is present and non-empty.
        /// </summary>
        private readonly bool _logInputParameters;

        /// <summary>
        /// Custom controller for the v2 MDTWebAPI, providing access to database role information tables.
        /// </summary>
        /// <param name="logger">Injected ILogger object for console logging</param>
        /// <param name="repo">Injected service dependency.</param>
        /// <param name="config">Injected IConfiguration appsettings.json reference</param>
        public RolesController(ILogger<RolesController> logger, IMDTRepository repo, IConfiguration config)
        {
            _logger = logger;
            _repo = repo;
            // A missing key yields a null Value. Null and empty both leave input logging off.
            string? logInputs = config.GetSection("LogInputParameters").Value;
            if (!String.IsNullOrEmpty(logInputs))
            {
                // Only "true" or "false", in any case, parse. Other text throws FormatException
                // during construction.
                _logInputParameters = bool.Parse(logInputs);
            }
        }

        // Start of API Endpoints

        /// <summary>
        /// API v2 only: Get Role Settings entries from database. Role property is required.
        /// </summary>
        /// <param name="rModel">The MDTWebAPI.Models, RoleInfo class object passed to method as model</param>
        [HttpGet("api/v{version:apiVersion}/RSettings")]
        [ProducesResponseType(typeof(RoleSettings), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> GetRoleSettingsAsync([FromQuery]RoleInfo rModel)
        {
            // The section string must match a case label in GetRoleInfoAsync exactly, or the
            // default branch returns 400.
            return await GetRoleInfoAsync(rModel, "RSettings");
        }

        /// <summary>
        /// API v2 only: Get Role Packages entries from database. Role and Hostname properties are required.
        /// </summary>
        /// <param name="rModel">The MDTWebAPI.Models, RoleInfo class object passed to method as model</param>
        [HttpGet("api/v{version:apiVersion}/RPackages")]
        [ProducesResponseType(typeof(RolePackages), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> GetRolePackagesAsync([FromQuery]RoleInfo rModel)
        {
            return await GetRoleInfoAsync(rModel, "RPackages");
        }

        /// <summary>
        /// API v2 only: Get Role Applications entries from database. Role and Hostname properties are required.
        /// </summary>
        /// <param name="rModel">The MDTWebAPI.Models, RoleInfo class object passed to method as model</param>
        [HttpGet("api/v{version:apiVersion}/RApps")]
        [ProducesResponseType(typeof(RoleApplications), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> GetRoleAppsAsync([FromQuery]RoleInfo rModel)
        {
            return await GetRoleInfoAsync(rModel, "RApps");
        }

        /// <summary>
        /// API v2 only: Get Role Administrators entries from database. Role and Hostname properties are required.
        /// </summary>
        /// <param name="rModel">The MDTWebAPI.Models, RoleInfo class object passed to method as model</param>
        [HttpGet("api/v{version:apiVersion}/RAdmins")]
        [ProducesResponseType(typeof(RoleAdministrators), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> GetRoleAdminsAsync([FromQuery]RoleInfo rModel)
        {
            return await GetRoleInfoAsync(rModel, "RAdmins");
        }

        // Start of IController Methods

        private async Task<ActionResult> GetRoleInfoAsync(RoleInfo rModel, string section)
        {
            try
            {
                if (_logInputParameters)
                {
                    // Unlike the other controllers, only Role is logged here, not the whole model.
                    _logger.LogInformation("Received parameters: {@model}", rModel.Role);
                }

                // Each case returns directly, so control never falls through between sections.
                switch (section)
                {
                    case "RSettings":
                        List<RoleSettings> rs = await _repo.GetRSettingsAsync(rModel.Role);

                        // An empty list maps to 404. A null list would throw on Count and be
                        // reported as 500.
                        if (rs.Count == 0)
                        {
                            return NotFound(); // 404
                        }
                        else
                        {
                            return Ok(rs); // 200
                        }

                    case "RPackages":
                        List<RolePackages> rps = await _repo.GetRPackagesAsync(rModel.Role);

                        if (rps.Count == 0)
                        {
                            return NotFound(); // 404
                        }
                        else
                        {
                            return Ok(rps); // 200
                        }

                    case "RApps":
                        List<RoleApplications> ras = await _repo.GetRAppsAsync(rModel.Role);

                        if (ras.Count == 0)
                        {
                            return NotFound(); // 404
                        }
                        else
                        {
                            return Ok(ras); // 200
                        }

                    case "RAdmins":
                        List<RoleAdministrators> rads = await _repo.GetRAdminsAsync(rModel.Role);

                        if (rads.Count == 0)
                        {
                            return NotFound(); // 404
                        }
                        else
                        {
                            return Ok(rads); // 200
                        }

                    // Reached only if an endpoint passes a section with no matching case.
                    default:
                        return BadRequest(); // 400
                }

            }
            catch (Exception ex)
            {
                // Only the exception message is logged. The caller receives fixed text with no
                // exception details.
                _logger.LogError("{Exception}", ex.Message);
                return StatusCode(StatusCodes.Status500InternalServerError, "Somthing went wrong on the server with your request. Please validate the input and try again."); // 500
            }
        }
    }
}
