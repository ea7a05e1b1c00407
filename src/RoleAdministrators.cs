/*
 * Carries one untracked row of role administrator data, each property mapped by convention to a
 * same-named column.
 */
using System;

namespace MDTWebAPI.Entities
{
    public class RoleAdministrators
    {
        public string Role { get; set; }
        public string Type { get; set; }
        public int ID { get; set; }
        public int Sequence { get; set; }
        public string Administrators { get; set; }
    }
}
