/*
 * Carries one untracked row of role application data, each property mapped by convention to a
 * same-named column.
 */
using System;

namespace MDTWebAPI.Entities
{
    public class RoleApplications
    {
        public string Role { get; set; }
        public string Type { get; set; }
        public int ID { get; set; }
        public int Sequence { get; set; }
        public string Applications { get; set; }
    }
}
