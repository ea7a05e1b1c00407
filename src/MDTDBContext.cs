/*
 * Exposes twenty row sets, grouped under computers, locations, make/models and roles, as Entity
 * Framework Core query sets, and registers every one as a keyless entity type. The database
 * provider and connection settings reach the context only through the options given to its
 * constructor, so the caller, usually dependency injection, decides which database is read.
 * Because every type is keyless, these sets serve queries only: rows come back untracked and
 * cannot be inserted, updated or deleted through SaveChanges.
 */
using Microsoft.EntityFrameworkCore;

namespace MDTWebAPI.Entities
{
    public class MDTDBContext : DbContext
    {
        
        /// <summary>
        /// The typed options carry the provider and connection string, and passing them to the base
        /// class is the only configuration this context gets, since it does not override
        /// OnConfiguring.
        /// </summary>
        public MDTDBContext(DbContextOptions<MDTDBContext> options)
        : base(options)
        {
        }

        /// <summary>
        /// The null-forgiving initialisers only silence nullable warnings, because EF Core assigns
        /// each DbSet property when the context is created; by convention each set maps to a table
        /// or view named like the property.
        /// </summary>
        public DbSet<ComputerAdministrators> ComputerAdministrators { get; set; } = null!;
        public DbSet<ComputerApplications> ComputerApplications { get; set; } = null!;
        public DbSet<ComputerPackages> ComputerPackages { get; set; } = null!;
        public DbSet<ComputerRoles> ComputerRoles { get; set; } = null!;
        public DbSet<ComputerSettings> ComputerSettings { get; set; } = null!;

        public DbSet<LocationAdministrators> LocationAdministrators { get; set; } = null!;
        public DbSet<LocationApplications> LocationApplications { get; set; } = null!;
        public DbSet<LocationPackages> LocationPackages { get; set; } = null!;
        public DbSet<LocationRoles> LocationRoles { get; set; } = null!;
        public DbSet<Locations> Locations { get; set; } = null!;
        public DbSet<LocationSettings> LocationSettings { get; set; } = null!;

        public DbSet<MakeModelAdministrators> MakeModelAdministrators { get; set; } = null!;
        public DbSet<MakeModelApplications> MakeModelApplications { get; set; } = null!;
        public DbSet<MakeModelPackages> MakeModelPackages { get; set; } = null!;
        public DbSet<MakeModelRoles> MakeModelRoles { get; set; } = null!;
        public DbSet<MakeModelSettings> MakeModelSettings { get; set; } = null!;

        public DbSet<RoleAdministrators> RoleAdministrators { get; set; } = null!;
        public DbSet<RoleApplications> RoleApplications { get; set; } = null!;
        public DbSet<RolePackages> RolePackages { get; set; } = null!;
        public DbSet<RoleSettings> RoleSettings { get; set; } = null!;

        /// <summary>
        /// EF Core builds this model once and caches it for later context instances, so nothing
        /// here may depend on per-instance state.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<ComputerAdministrators>(entity =>
            {
                // Keyless means EF Core never tracks these rows and SaveChanges cannot write them;
                // the same call repeats for each entity below.
                entity.HasNoKey();
            });

            modelBuilder.Entity<ComputerApplications>(entity =>
            {
                entity.HasNoKey();
            });

            modelBuilder.Entity<ComputerPackages>(entity =>
            {
                entity.HasNoKey();
            });

            modelBuilder.Entity<ComputerRoles>(entity =>
            {
                entity.HasNoKey();
            });

            modelBuilder.Entity<ComputerSettings>(entity =>
            {
                entity.HasNoKey();
            });

            modelBuilder.Entity<LocationAdministrators>(entity =>
            {
                entity.HasNoKey();
            });

            modelBuilder.Entity<LocationApplications>(entity =>
            {
                entity.HasNoKey();
            });

            modelBuilder.Entity<LocationPackages>(entity =>
            {
                entity.HasNoKey();
            });

            modelBuilder.Entity<LocationRoles>(entity =>
            {
                entity.HasNoKey();
            });

            modelBuilder.Entity<Locations>(entity =>
            {
                entity.HasNoKey();
            });

            modelBuilder.Entity<LocationSettings>(entity =>
            {
                entity.HasNoKey();
            });

            modelBuilder.Entity<MakeModelAdministrators>(entity =>
            {
                entity.HasNoKey();
            });

            modelBuilder.Entity<MakeModelApplications>(entity =>
            {
                entity.HasNoKey();
            });

            modelBuilder.Entity<MakeModelPackages>(entity =>
            {
                entity.HasNoKey();
            });

            modelBuilder.Entity<MakeModelRoles>(entity =>
            {
                entity.HasNoKey();
            });

            modelBuilder.Entity<MakeModelSettings>(entity =>
            {
                entity.HasNoKey();
            });

            // The int ID property would become the primary key by convention, but HasNoKey
            // overrides that, so duplicate ID values can appear in results.
            modelBuilder.Entity<RoleAdministrators>(entity =>
            {
                entity.HasNoKey();
            });

            modelBuilder.Entity<RoleApplications>(entity =>
            {
                entity.HasNoKey();
            });

            modelBuilder.Entity<RolePackages>(entity =>
            {
                entity.HasNoKey();
            });

            modelBuilder.Entity<RoleSettings>(entity =>
            {
                entity.HasNoKey();
            });
        }
    }
}
