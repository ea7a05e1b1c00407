/*
 * Plain data holder with no logic, pairing a location name with a default gateway.
 */
namespace MDTWebAPI.Entities
{
    public class Locations
    {
        public string Location { get; set; }
        public string DefaultGateway { get; set; }
    }
}
