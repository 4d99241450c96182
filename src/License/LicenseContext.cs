/*
 * Entity Framework context that AbstractLicenseManage uses as its store, on the "DefaultContext"
 * connection with tables prefixed "SYSTEM_". On top of the base naming rule, it pins
 * LicenseConfig, SystemCatalog and Parameter to fixed table names.
 */
using System.Data.Entity;
using MelsaZo.Menu.EF;
using MelsaZo.Models;

namespace MelsaZo.License
{
    /// <summary>
    /// 许可证数据库context
    /// </summary>
    public class LicenseContext : BaseContext, ILicenseStore<LicenseConfig>, ILicenseDbContext<LicenseConfig>
    {
        public LicenseContext() : base("DefaultContext", "dbo", "SYSTEM_")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            // These run after the base prefix rule, so they set the final table names for these
            // three types.
            modelBuilder.Types<LicenseConfig>().Configure(c => c.ToTable("SYSTEM_LICENSE"));
            modelBuilder.Types<SystemCatalog>().Configure(c => c.ToTable("SYSTEM_CATALOG"));
            modelBuilder.Types<Parameter>().Configure(c => c.ToTable("SYSTEM_PARAMETER"));
        }

        public DbSet<MultiLanguage> MultiLanguages { get; set; }
        public DbSet<Company> Companies { get; set; }
        public DbSet<LicenseConfig> LicenseConfigs { get; set; }
        public DbSet<SystemCatalog> SystemCatalogs { get; set; }
        public DbSet<Parameter> Parameters { get; set; }
    }
}
