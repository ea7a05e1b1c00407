/*
 * Carries default gateway addresses; Required rejects a null list, though an empty one passes.
 */
using System.ComponentModel.DataAnnotations;

namespace MDTWebAPI.Models
{
    public class LocationInfo
    {
        [Required]
        public List<string> DefaultGateway { get; set; }
    }
}
