/*
 * Carries one untracked row of role package data, each property mapped by convention to a
 * same-named column.
 */
using System;

namespace MDTWebAPI.Entities
{
    public class RolePackages
    {
        public string Role { get; set; }
        public string Type { get; set; }
        public int ID { get; set; }
        public int Sequence { get; set; }
        public string Packages { get; set; }
    }
}
