/*
 * Plain data holder with no logic, holding a make and model with a type, ID, sequence and
 * administrators text.
 */
using System;

namespace MDTWebAPI.Entities
{
    public class MakeModelAdministrators
    {
        public string Make { get; set; }
        public string Model { get; set; }
        public string Type { get; set; }
        public int ID { get; set; }
        public int Sequence { get; set; }
        public string Administrators { get; set; }
    }
}
