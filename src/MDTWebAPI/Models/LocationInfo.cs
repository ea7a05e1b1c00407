using System.ComponentModel.DataAnnotations;

namespace MDTWebAPI.Models
{
    public class LocationInfo
    {
        [Required]
        public string DefaultGateway { get; set; }
    }
}
