/*
 * Model holding a required list of default gateway strings.
 */
using System.ComponentModel.DataAnnotations;

namespace MDTWebAPI.Models;

public class MDTLocationInfo
{
    /// <summary>
    /// Starts as an empty list, so reading it never yields null.
    /// </summary>
    [Required]
    public List<string> DefaultGateway { get; set; } = new();
}
