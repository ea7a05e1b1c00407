/*
 * Pairs a make and model; Required rejects null, empty or whitespace-only strings for either.
 */
using System.ComponentModel.DataAnnotations;

namespace MDTWebAPI.Models
{
    public class MakeModelInfo
    {
        [Required]
        public string Make { get; set; }

        [Required]
        public string Model { get; set; }
    }
}
