/*
 * Holds four optional machine identifiers, each a nullable string left null unless set.
 */
namespace MDTWebAPI.Models;

public class MDTComputerInfo
{
    public string? SerialNumber { get; set; }
    public string? AssetTag { get; set; }
    public string? UUID { get; set; }
    public string? MacAddress { get; set; }
}
