/*
 * Plain data holder with no logic, holding a computer's asset tag, UUID, serial number and MAC
 * address with a type, ID, sequence and role text.
 */
using System;

namespace MDTWebAPI.Entities
{
    public class ComputerRoles
    {
        public string AssetTag { get; set; }
        public string UUID { get; set; }
        public string SerialNumber { get; set; }
        public string MacAddress { get; set; }
        public string Type { get; set; }
        public int ID { get; set; }
        public int Sequence { get; set; }
        public string Role { get; set; }
    }
}
