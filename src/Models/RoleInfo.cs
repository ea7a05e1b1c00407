/*
 * Repeats the four identifiers and adds make, model and default gateway; every property is a
 * nullable string, null unless set.
 */
namespace MDTWebAPI.Models;

public class MDTRoleInfo
{
    public string? SerialNumber { get; set; }

    public string? AssetTag { get; set; }
    public string? UUID { get; set; }
    public string? MacAddress { get; set; }
    public string? Make { get; set; }
    public string? Model { get; set; }
    public string? DefaultGateway { get; set; }
}
