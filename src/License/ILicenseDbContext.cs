/*
 * Entity sets that licence code reads and writes: stored keys, companies, languages, system
 * catalogue entries and parameters.
 */
using System.Data.Entity;
using MelsaZo.Menu.EF;
using MelsaZo.Models;

namespace MelsaZo.License
{
    public interface ILicenseDbContext<TLicenseConfig> 
        where TLicenseConfig : class
    {
        DbSet<TLicenseConfig> LicenseConfigs { get; set; }
        DbSet<Company> Companies { get; set; }
        DbSet<MultiLanguage> MultiLanguages { get; set; }
        DbSet<SystemCatalog> SystemCatalogs { get; set; }
        DbSet<Parameter> Parameters { get; set; }
    }
}
