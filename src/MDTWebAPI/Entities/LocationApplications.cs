/*
 * Plain data holder with no logic, holding a location name and default gateway with a type, ID,
 * sequence and applications text.
 */
using System;

namespace MDTWebAPI.Entities
{
    public class LocationApplications
    {
        public string Location { get; set; }
        public string DefaultGateway { get; set; }
        public string Type { get; set; }
        public int ID { get; set; }
        public int Sequence { get; set; }
        public string Applications { get; set; }

    }
}
