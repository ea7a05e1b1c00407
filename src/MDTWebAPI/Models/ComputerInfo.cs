/*
 * Holds one computer's optional identifiers; MacAddress is a list, so several adapter addresses
 * fit.
 */
using System.ComponentModel.DataAnnotations;

namespace MDTWebAPI.Models
{
    public class ComputerInfo
    {
        public string? SerialNumber { get; set; }
        public string? AssetTag { get; set; }
        public string? UUID { get; set; }
        public List<string>? MacAddress { get; set; }
    }
}
