/*
 * The in-memory database and MemoryCache.Default are shared by the whole test process, so tests
 * run one at a time and each starts from empty tables and no cached licence.
 */
using System.Runtime.Caching;
using MelsaZo.License;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelsaZo.Tests
{
    internal static class TestDb
    {
        /// <summary>
        /// Deletes every row the tests use and the cached licence and validity result.
        /// </summary>
        public static void Reset()
        {
            using (var context = new LicenseContext())
            {
                context.LicenseConfigs.RemoveRange(context.LicenseConfigs);
                context.SystemCatalogs.RemoveRange(context.SystemCatalogs);
                context.Parameters.RemoveRange(context.Parameters);
                context.SaveChanges();
            }
            MemoryCache.Default.Remove("CurrentLicense");
            MemoryCache.Default.Remove("LCompared");
        }
    }
}
