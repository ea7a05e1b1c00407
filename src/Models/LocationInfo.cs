using System.ComponentModel.DataAnnotations;

namespace MDTWebAPI.Models;

public class MDTLocationInfo
{
    [Required]
    public string DefaultGateway { get; set; } = null!;
}
