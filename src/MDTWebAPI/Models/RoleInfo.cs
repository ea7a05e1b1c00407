/*
 * Combines optional single-valued identifiers, make, model and gateway with a required list of
 * roles.
 */
using System.ComponentModel.DataAnnotations;

namespace MDTWebAPI.Models
{
    public class RoleInfo
    {
        public string? SerialNumber { get; set; }
        public string? AssetTag { get; set; }
        public string? UUID { get; set; }
        public string? MacAddress { get; set; }

        public string? Make { get; set; }

        public string? Model { get; set; }

        public string? DefaultGateway { get; set; }

        /// <summary>
        /// Only null fails Required here; an empty Role list is still accepted.
        /// </summary>
        [Required]
        public List<string> Role { get; set; }
    }
}
