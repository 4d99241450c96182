/*
 * The store over a wrapped context, and the table naming of LicenseContext.
 */
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Linq;
using MelsaZo.License;
using Xunit;

namespace MelsaZo.Tests
{
    public class LicenseStoreTests
    {
        [Fact]
        public void LicenseStore_WritesThroughTheWrappedContext()
        {
            // Emptying LicenseConfigs first means SaveChanges counts only the one row added here.
            TestDb.Reset();
            ILicenseStore<LicenseConfig> store = new LicenseStore(new LicenseContext());
            store.LicenseConfigs.Add(new LicenseConfig { RequestSN = "SN1", License = "key" });
            // SaveChanges answers the number of rows written, here 1.
            Assert.Equal(1, store.SaveChanges());

            // A separate context reads the row back, which shows it reached the database and isn't
            // only tracked by the wrapped context.
            using (var context = new LicenseContext())
            {
                Assert.Equal("key", context.LicenseConfigs.Single(f => f.RequestSN == "SN1").License);
            }
        }

        [Fact]
        public void LicenseContext_NamesTablesAndColumns()
        {
            using (var context = new LicenseContext())
            {
                // The store-space (SSpace) metadata holds the database's table, schema and column
                // names, not the entity class names.
                var sets = ((IObjectContextAdapter)context).ObjectContext.MetadataWorkspace
                    .GetItems<EntityContainer>(DataSpace.SSpace).Single().EntitySets;

                // The five entity sets map to upper-case SYSTEM_ tables; sorting makes the
                // comparison independent of set order.
                Assert.Equal(new[] { "SYSTEM_CATALOG", "SYSTEM_COMPANY", "SYSTEM_LICENSE", "SYSTEM_MULTILANGUAGE", "SYSTEM_PARAMETER" },
                    sets.Select(s => s.Table).OrderBy(t => t).ToArray());
                Assert.All(sets, s => Assert.Equal("dbo", s.Schema));
                // Column names are upper-case as well: the RequestSN property maps to REQUESTSN.
                Assert.Contains("REQUESTSN", sets.Single(s => s.Table == "SYSTEM_LICENSE").ElementType.Properties.Select(p => p.Name));
            }
        }
    }
}
