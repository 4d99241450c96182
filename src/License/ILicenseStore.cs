/*
 * Provides data access for licence handling. ILicenseStore adds SaveChanges to the entity sets of
 * ILicenseDbContext. The generic LicenseStore wraps any Entity Framework DbContext and reaches
 * every set through Context.Set, so the wrapped context's model must contain those entity types.
 * The two shorter LicenseStore classes only fix the type arguments to LicenseConfig and DbContext.
 */
using System.Data.Entity;
using MelsaZo.Menu.EF;
using MelsaZo.Models;

namespace MelsaZo.License
{
    /// <summary>
    /// 许可证存储和读取接口
    /// </summary>
    public interface ILicenseStore<TLicenseConfig>: ILicenseDbContext<TLicenseConfig>
        where TLicenseConfig : class
    {
        int SaveChanges();
    }

    public class LicenseStore : LicenseStore<LicenseConfig>
    {
        public LicenseStore(DbContext context):base(context)
        {

        }
    }

    public class LicenseStore<TLicenseConfig> : LicenseStore<TLicenseConfig,DbContext>
        where TLicenseConfig : class
    {
        public LicenseStore(DbContext context) : base(context)
        {

        }
    }


    public class LicenseStore<TLicenseConfig,TContext> : ILicenseStore<TLicenseConfig>, ILicenseDbContext<TLicenseConfig>
        where TLicenseConfig : class
        where TContext : DbContext
    {
        public LicenseStore(TContext context)
        {
            Context = context;
        }

        public TContext Context { get; private set; }
        /// <summary>
        /// Each getter asks the wrapped context for its set, so reads always go to that context.
        /// </summary>
        public DbSet<TLicenseConfig> LicenseConfigs { get => Context.Set<TLicenseConfig>(); set => value = Context.Set<TLicenseConfig>(); }
        public DbSet<Company> Companies { get => Context.Set<Company>(); set => value = Context.Set<Company>(); }
        public DbSet<MultiLanguage> MultiLanguages { get => Context.Set<MultiLanguage>(); set => value = Context.Set<MultiLanguage>(); }
        public DbSet<SystemCatalog> SystemCatalogs { get => Context.Set<SystemCatalog>(); set => value = Context.Set<SystemCatalog>(); }

        public DbSet<Parameter> Parameters { get => Context.Set<Parameter>(); set => value = Context.Set<Parameter>(); }

        public int SaveChanges()
        {
            // Commits every pending change tracked by the wrapped context and returns the number
            // of rows written.
            return Context.SaveChanges();
        }
    }
}
