/*
 * Reads deployment configuration rows from the database through the injected context; each method
 * queries one table and returns the matches as a list. Computer-level lookups build an OR filter
 * from identifier key/value pairs. Location lookups treat every input value as a default gateway,
 * make/model lookups require both fields to match, and role lookups match any role in the given
 * list. Application and package queries are sorted by Sequence, while the rest come back in
 * whatever order the database returns. Every method uses the one context held in _db, so calls on
 * one instance must be awaited one after another, not run concurrently.
 */
using MDTWebAPI.Entities;
using Microsoft.EntityFrameworkCore;
using MDTWebAPI.Models;
using Microsoft.AspNetCore.Routing.Matching;

using MDTWebAPI.Utilities;
using ComputerApplications = MDTWebAPI.Entities.ComputerApplications;

namespace MDTWebAPI.Services
{
    public class MDTRepository : IMDTRepository
    {
        /// <summary>
        /// Context supplied by the constructor and used by every query; an EF Core context does not
        /// support overlapping async operations.
        /// </summary>
        private readonly MDTDBContext _db;

        public MDTRepository(MDTDBContext context)
        {
            _db = context;
        }

        /// <summary>
        /// Returns administrator rows whose identifier matches any recognised key/value pair in
        /// inputParameters.
        /// </summary>
        public async Task<List<ComputerAdministrators>> GetCAdminsAsync(IEnumerable<KeyValuePair<string, string>> inputParameters)
        {
            System.Linq.Expressions.Expression<Func<ComputerAdministrators, bool>> predicate;

            // The predicate starts from the PredicateBuilder.False seed, and each recognised key
            // ORs one equality onto it, so a row needs to match only one supplied identifier.
            predicate = PredicateBuilder.False<ComputerAdministrators>();
            var cAdmin = _db.ComputerAdministrators;

            // Example: [("UUID","u1"), ("Foo","x"), ("AssetTag","a1")] yields seed OR UUID == "u1"
            // OR AssetTag == "a1". The "Foo" entry falls through the switch and is ignored, and so
            // is any key in a different letter case, because string switch matching is
            // case-sensitive.
            foreach (var param in inputParameters)
            {
                switch (param.Key)
                {
                    case "AssetTag":
                        // Since C# 5, each foreach iteration has its own param variable, so every
                        // lambda captures its own value and does not see the last pair's value.
                        predicate = predicate.Or(p => p.AssetTag == param.Value);
                        break;
                    case "UUID":
                        predicate = predicate.Or(p => p.UUID == param.Value);
                        break;
                    case "SerialNumber":
                        predicate = predicate.Or(p => p.SerialNumber == param.Value);
                        break;
                    case "MacAddress":
                        predicate = predicate.Or(p => p.MacAddress == param.Value);
                        break;

                }
            }

            // The whole OR expression is translated into one SQL WHERE clause and runs only here.
            // If no key was recognised, the filter is the seed alone.
            var result = await cAdmin.Where(predicate).ToListAsync();

            return result;

        }

        /// <summary>
        /// Same identifier-matching scheme as GetCAdminsAsync, applied to the applications table.
        /// Repeating a key, such as two AssetTag pairs, adds one OR clause per value.
        /// </summary>
        public async Task<List<ComputerApplications>> GetCAppsAsync(IEnumerable<KeyValuePair<string, string>> inputParameters)
        {
            System.Linq.Expressions.Expression<Func<ComputerApplications, bool>> predicate;

            predicate = PredicateBuilder.False<ComputerApplications>();
            var capps = _db.ComputerApplications;


            foreach (var param in inputParameters)
            {
                switch (param.Key)
                {
                    case "AssetTag":
                        predicate = predicate.Or(p => p.AssetTag == param.Value);
                        break;
                    case "UUID":
                        predicate = predicate.Or(p => p.UUID == param.Value);
                        break;
                    case "SerialNumber":
                        predicate = predicate.Or(p => p.SerialNumber == param.Value);
                        break;
                    case "MacAddress":
                        predicate = predicate.Or(p => p.MacAddress == param.Value);
                        break;

                }
            }

            // Sorted ascending by Sequence. The order of rows with equal Sequence values is not
            // fixed by this query.
            var result = await capps.Where(predicate).OrderBy(a=> a.Sequence).ToListAsync();

            return result;

        }

        /// <summary>
        /// Same OR-of-identifiers filter as the other computer lookups, over the packages table.
        /// </summary>
        public async Task<List<ComputerPackages>> GetCPackagesAsync(IEnumerable<KeyValuePair<string, string>> inputParameters)
        {
            System.Linq.Expressions.Expression<Func<ComputerPackages, bool>> predicate;

            predicate = PredicateBuilder.False<ComputerPackages>();
            var cpacks = _db.ComputerPackages;

            foreach (var param in inputParameters)
            {
                switch (param.Key)
                {
                    case "AssetTag":
                        predicate = predicate.Or(p => p.AssetTag == param.Value);
                        break;
                    case "UUID":
                        predicate = predicate.Or(p => p.UUID == param.Value);
                        break;
                    case "SerialNumber":
                        predicate = predicate.Or(p => p.SerialNumber == param.Value);
                        break;
                    case "MacAddress":
                        predicate = predicate.Or(p => p.MacAddress == param.Value);
                        break;

                }
            }

            // Packages are ordered by Sequence, like applications.
            var result = await cpacks.Where(predicate).OrderBy(a => a.Sequence).ToListAsync();

            return result;
        }

        /// <summary>
        /// Same OR-of-identifiers filter, over the roles table, with no ordering applied.
        /// </summary>
        public async Task<List<ComputerRoles>> GetCRolesAsync(IEnumerable<KeyValuePair<string, string>> inputParameters)
        {
            System.Linq.Expressions.Expression<Func<ComputerRoles, bool>> predicate;

            predicate = PredicateBuilder.False<ComputerRoles>();
            var croles = _db.ComputerRoles;

            foreach (var param in inputParameters)
            {
                switch (param.Key)
                {
                    case "AssetTag":
                        predicate = predicate.Or(p => p.AssetTag == param.Value);
                        break;
                    case "UUID":
                        predicate = predicate.Or(p => p.UUID == param.Value);
                        break;
                    case "SerialNumber":
                        predicate = predicate.Or(p => p.SerialNumber == param.Value);
                        break;
                    case "MacAddress":
                        predicate = predicate.Or(p => p.MacAddress == param.Value);
                        break;

                }
            }
            var result = await croles.Where(predicate).ToListAsync();

            return result;
        }

        /// <summary>
        /// Same OR-of-identifiers filter, over the settings table. The result is not sorted.
        /// </summary>
        public async Task<List<ComputerSettings>> GetCSettingsAsync(IEnumerable<KeyValuePair<string, string>> inputParameters)
        {
            System.Linq.Expressions.Expression<Func<ComputerSettings, bool>> predicate;
           
            predicate = PredicateBuilder.False<ComputerSettings>();
            var settings = _db.ComputerSettings;

            
            foreach(var param in inputParameters)
            {
                switch(param.Key)
                {
                    case "AssetTag":
                        predicate = predicate.Or(p => p.AssetTag == param.Value);
                        break;
                    case "UUID":
                        predicate = predicate.Or(p => p.UUID == param.Value);
                        break;
                    case "SerialNumber":
                        predicate = predicate.Or(p => p.SerialNumber == param.Value);
                        break;
                    case "MacAddress":
                        predicate = predicate.Or(p => p.MacAddress == param.Value);
                        break;

                }
            }
           
            var result = await settings.Where(predicate).ToListAsync();
            
            return result;
        }
        /// <summary>
        /// Location lookups ignore the keys completely: every value in inputParameters is taken as
        /// a candidate default gateway.
        /// </summary>
        public async Task<List<LocationAdministrators>> GetLAdminsAsync(IEnumerable<KeyValuePair<string, string>> inputParameters)
        {
            List<string> gateways = inputParameters.Select(p => p.Value).ToList();
            // gateways.Contains is translated into a SQL IN list, so a row matches if its
            // DefaultGateway equals any supplied value. An empty input gives an empty list, which
            // matches no rows.
            var result = await _db.LocationAdministrators.Where(a => gateways.Contains(a.DefaultGateway)).ToListAsync();
            return result;
        }

        /// <summary>
        /// Same gateway-list match as GetLAdminsAsync, with results ordered by Sequence.
        /// </summary>
        public async Task<List<LocationApplications>> GetLAppsAsync(IEnumerable<KeyValuePair<string, string>> inputParameters)
        {
            List<string> gateways = inputParameters.Select(p => p.Value).ToList();
            var result = await _db.LocationApplications.Where(a => gateways.Contains(a.DefaultGateway)).OrderBy(s => s.Sequence).ToListAsync();
            return result;
        }

        /// <summary>
        /// Returns location records whose DefaultGateway is any of the supplied values. Keys are
        /// disregarded.
        /// </summary>
        public async Task<List<Locations>> GetLocationsAsync(IEnumerable<KeyValuePair<string, string>> inputParameters)
        {
            List<string> gateways = inputParameters.Select(p => p.Value).ToList();
            var result = await _db.Locations.Where(a => gateways.Contains(a.DefaultGateway)).ToListAsync();
            return result;
        }

        /// <summary>
        /// Gateway-list match over location packages, ordered by Sequence like the location
        /// applications.
        /// </summary>
        public async Task<List<LocationPackages>> GetLPackagesAsync(IEnumerable<KeyValuePair<string, string>> inputParameters)
        {
            List<string> gateways = inputParameters.Select(p => p.Value).ToList();
            var result = await _db.LocationPackages.Where(a => gateways.Contains(a.DefaultGateway)).OrderBy(s => s.Sequence).ToListAsync();
            return result;
        }

        /// <summary>
        /// Gateway-list match over location roles, unsorted.
        /// </summary>
        public async Task<List<LocationRoles>> GetLRolesAsync(IEnumerable<KeyValuePair<string, string>> inputParameters)
        {
            List<string> gateways = inputParameters.Select(p => p.Value).ToList();
            var result = await _db.LocationRoles.Where(a => gateways.Contains(a.DefaultGateway)).ToListAsync();
            return result;
        }

        /// <summary>
        /// Gateway-list match over location settings, unsorted.
        /// </summary>
        public async Task<List<LocationSettings>> GetLSettingsAsync(IEnumerable<KeyValuePair<string, string>> inputParameters)
        {
            List<string> gateways = inputParameters.Select(p => p.Value).ToList();
            var result = await _db.LocationSettings.Where(a => gateways.Contains(a.DefaultGateway)).ToListAsync();
            return result;
        }

        public async Task<List<LocationRoles>> GetMDTLRolesAsync(MDTLocationInfo lModel)
        {
            // Unlike GetLRolesAsync, this takes the gateways from lModel.DefaultGateway and keeps
            // rows whose DefaultGateway is contained in that member. It has no key/value input
            // list.
            var result = await _db.LocationRoles.Where(a => lModel.DefaultGateway.Contains(a.DefaultGateway)).ToListAsync();
            return result;
        }

        public async Task<List<MakeModelAdministrators>> GetMMAdminsAsync(MakeModelInfo mmModel)
        {
            // Both Make and Model must equal the supplied values. A row that matches only the make
            // is excluded.
            var result = await _db.MakeModelAdministrators.Where(a => a.Make == mmModel.Make && a.Model == mmModel.Model).ToListAsync();
            return result;
            
        }

        public async Task<List<MakeModelApplications>> GetMMAppsAsync(MakeModelInfo mmModel)
        {
            // Same make-and-model equality filter, with applications ordered by Sequence.
            var result = await _db.MakeModelApplications.Where(a => a.Make == mmModel.Make && a.Model == mmModel.Model).OrderBy(b => b.Sequence).ToListAsync();
            return result;
        }

        public async Task<List<MakeModelPackages>> GetMMPackagesAsync(MakeModelInfo mmModel)
        {
            // Make-and-model match over packages, ordered by Sequence.
            var result = await _db.MakeModelPackages.Where(a => a.Make == mmModel.Make && a.Model == mmModel.Model).OrderBy(b => b.Sequence).ToListAsync();
            return result;
        }

        public async Task<List<MakeModelRoles>> GetMMRolesAsync(MakeModelInfo mmModel)
        {
            // Make-and-model match over roles, unsorted.
            var result = await _db.MakeModelRoles.Where(a => a.Make == mmModel.Make && a.Model == mmModel.Model).ToListAsync();
            return result;
        }

        public async Task<List<MakeModelSettings>> GetMMSettingsAsync(MakeModelInfo mmModel)
        {
            // Make-and-model match over settings, unsorted.
            var result = await _db.MakeModelSettings.Where(a => a.Make == mmModel.Make && a.Model == mmModel.Model).ToListAsync();
            return result;
        }

        public async Task<List<RoleAdministrators>> GetRAdminsAsync(List<string> rModel)
        {
            // rModel.Contains becomes a SQL IN over Role, so a row matches if its role is any
            // entry in the list. A role listed twice does not duplicate rows.
            var result = await _db.RoleAdministrators.Where(a => rModel.Contains(a.Role)).ToListAsync();
            return result;
        }

        public async Task<List<RoleApplications>> GetRAppsAsync(List<string> rModel)
        {
            // Role-list match over applications, ordered by Sequence.
            var result = await _db.RoleApplications.Where(a => rModel.Contains(a.Role)).OrderBy(s => s.Sequence).ToListAsync();
            return result;
        }

        public async Task<List<RolePackages>> GetRPackagesAsync(List<string> rModel)
        {
            // Role-list match over packages, ordered by Sequence.
            var result = await _db.RolePackages.Where(a => rModel.Contains(a.Role)).OrderBy(s => s.Sequence).ToListAsync();
            return result;
        } 

        public async Task<List<RoleSettings>> GetRSettingsAsync(List<string> rModel)
        {
            // Role-list match over settings, unsorted.
            var result = await _db.RoleSettings.Where(a => rModel.Contains(a.Role)).ToListAsync();
            return result;

        }
       
    }
}
