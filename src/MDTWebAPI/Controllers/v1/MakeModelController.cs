/*
 * Exposes five versioned POST endpoints that each bind form fields into a MakeModelInfo and hand
 * it, with a fixed section key, to one shared helper. The helper optionally logs the bound input,
 * switches on the key to call the matching repository query, and maps the result: an empty
 * collection gives 404, a non-empty one gives 200 with the collection serialized as XML or JSON,
 * and an unrecognised key gives 400. Any exception raised while logging or querying is caught, its
 * message logged, and a generic 500 text returned. The logging switch is read from configuration
 * once, when each controller instance is constructed.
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
    public class MakeModelController : ControllerBase
    {
        private readonly ILogger<MakeModelController> _logger;
        private readonly IMDTRepository _repo;
        /// <summary>
        /// Stays false when the LogInputParameters setting is missing or empty, so input logging is
        /// off by default.
        /// </summary>
        private readonly bool _logInputParameters;

        public MakeModelController(ILogger<MakeModelController> logger, IMDTRepository repo, IConfiguration config)
        {
            _logger = logger;
            _repo = repo;

            var logParametersSetting = config.GetSection("LogInputParameters").Value;
            if (!string.IsNullOrEmpty(logParametersSetting))
            {
                // bool.Parse accepts only true or false in any letter case, with surrounding
                // whitespace allowed; any other value throws FormatException here in the
                // constructor, outside the action's try block, so the controller cannot be created
                // for the request.
                _logInputParameters = bool.Parse(logParametersSetting);
            }
        }

        /// <summary>
        /// The version segment is taken from the path, so a request to api/v1/MMSettings reaches
        /// this action as API version 1.0.
        /// </summary>
        [HttpPost("api/v{version:apiVersion}/MMSettings")]
        [ProducesResponseType(typeof(Entities.MakeModelSettings), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostMakeModelSettingsAsync([FromForm] MakeModelInfo mmModel)
        {
            // The key must match a case label in GetMMInfoAsync exactly, including letter case; a
            // mismatch falls to the default branch and the caller receives 400.
            return await GetMMInfoAsync(mmModel, "MMSettings");
        }

        [HttpPost("api/v{version:apiVersion}/MMPackages")]
        [ProducesResponseType(typeof(Entities.MakeModelPackages), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostMakeModelPackagesAsync([FromForm] MakeModelInfo mmModel)
        {
            return await GetMMInfoAsync(mmModel, "MMPackages");
        }

        [HttpPost("api/v{version:apiVersion}/MMApps")]
        [ProducesResponseType(typeof(Entities.MakeModelApplications), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostMakeModelAppsAsync([FromForm] MakeModelInfo mmModel)
        {
            return await GetMMInfoAsync(mmModel, "MMApps");
        }

        [HttpPost("api/v{version:apiVersion}/MMAdmins")]
        [ProducesResponseType(typeof(Entities.MakeModelAdministrators), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostMakeModelAdminsAsync([FromForm] MakeModelInfo mmModel)
        {
            return await GetMMInfoAsync(mmModel, "MMAdmins");
        }

        [HttpPost("api/v{version:apiVersion}/MMRoles")]
        [ProducesResponseType(typeof(Entities.MakeModelRoles), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status405MethodNotAllowed)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult> PostMakeModelRolesAsync([FromForm] MakeModelInfo mmModel)
        {
            return await GetMMInfoAsync(mmModel, "MMRoles");
        }

        /// <summary>
        /// Shared body of all five actions; section selects which repository query runs and which
        /// collection type is returned.
        /// </summary>
        private async Task<ActionResult> GetMMInfoAsync(MakeModelInfo mmModel, string section)
        {
            try
            {
                if (_logInputParameters)
                {
                    // The @ prefix asks logging providers that support message-template
                    // destructuring to record the model's properties rather than its ToString
                    // text.
                    _logger.LogInformation("Received parameters: {@model}", mmModel);
                }

                switch (section)
                {
                    case "MMSettings":
                        var mmsettings = await _repo.GetMMSettingsAsync(mmModel);
                        // An empty result is reported as 404 rather than 200 with an empty list;
                        // if the repository returned null, reading Count would throw and the catch
                        // block would answer 500.
                        if (mmsettings.Count == 0)
                        {
                            return NotFound();
                        }
                        return Ok(mmsettings);
                    case "MMPackages":
                        var mmpackages = await _repo.GetMMPackagesAsync(mmModel);
                        if (mmpackages.Count == 0)
                        {
                            return NotFound();
                        }
                        return Ok(mmpackages);
                    case "MMApps":
                        var mmapplications = await _repo.GetMMAppsAsync(mmModel);
                        if (mmapplications.Count == 0)
                        {
                            return NotFound();
                        }
                        return Ok(mmapplications);
                    case "MMAdmins":
                        var mmadministrators = await _repo.GetMMAdminsAsync(mmModel);
                        if (mmadministrators.Count == 0)
                        {
                            return NotFound();
                        }
                        return Ok(mmadministrators);
                    case "MMRoles":
                        var mmroles = await _repo.GetMMRolesAsync(mmModel);
                        if (mmroles.Count == 0)
                        {
                            return NotFound();
                        }
                        return Ok(mmroles);
                    default:
                        // The five public actions each pass a listed key, so this branch is
                        // reached only by a caller passing some other string.
                        return BadRequest();
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, without stack trace; passing it as an
                // argument keeps braces inside the message from being read as template
                // placeholders.
                _logger.LogError("{Exception}", ex.Message);

                // The client receives this fixed text with status 500, and none of the exception's
                // details.
                return StatusCode(StatusCodes.Status500InternalServerError, "Somthing went wrong on the server with your request. Please validate the input and try again.");
            }
        }
    }
}
