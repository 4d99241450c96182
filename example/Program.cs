/*
 * Example host of the library: fills the in-memory database with the rows a host's database would
 * hold, then saves and loads the given key through FileLicenseManage and DBLicenseManage and prints
 * what each manager answers, the stored licence row and the language parameters.
 * Usage: mono Example.exe <licence key> <user id>
 */
using System;
using System.Linq;
using MelsaZo.License;
using MelsaZo.Models;

namespace MelsaZo.Example
{
    /// <summary>
    /// 示例宿主程序
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Runs the example with a licence key and a user id.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("Usage: mono Example.exe <licence key> <user id>");
                return 1;
            }
            using (var context = new LicenseContext())
            {
                context.SystemCatalogs.Add(new SystemCatalog { Name = "Example system" });
                context.Parameters.Add(new Parameter { ParameterTypeID = "LanguageType", ParameterCode = "zh-CN", Status = "1" });
                context.Parameters.Add(new Parameter { ParameterTypeID = "LanguageType", ParameterCode = "en-US", Status = "1" });
                context.Parameters.Add(new Parameter { ParameterTypeID = "Currency", ParameterCode = "CNY", Status = "1" });
                context.SaveChanges();
            }
            Console.WriteLine("Hardware: " + new DBLicenseManage().GetHardwareInfo());

            Show("File", new FileLicenseManage(), args[0], args[1]);
            Show("Database", new DBLicenseManage(), args[0], args[1]);

            using (var context = new LicenseContext())
            {
                foreach (var row in context.LicenseConfigs)
                {
                    Console.WriteLine($"Stored licence: RequestSN={row.RequestSN} CreateUser={row.CreateUser} UpdateUser={row.UpdateUser}");
                }
                foreach (var row in context.Parameters.OrderBy(f => f.ParameterTypeID))
                {
                    Console.WriteLine($"Parameter {row.ParameterTypeID}/{row.ParameterCode}: status {row.Status}");
                }
            }
            return 0;
        }

        /// <summary>
        /// Saves and loads the key through one manager and prints what it answers.
        /// </summary>
        private static void Show(string name, AbstractLicenseManage manage, string key, string user)
        {
            manage.Save(key, user);
            var license = manage.Load();
            Console.WriteLine($"[{name}]");
            if (license == null)
            {
                Console.WriteLine("  Licence: none (the key failed verification)");
            }
            else
            {
                Console.WriteLine($"  Licence: {license.SystemName}, expires {license.ExpireTime}, stops {manage.GetStopDate()}");
                Console.WriteLine("  Companies: " + string.Join(", ", (license.LicensedCompanies ?? new LicenseCompany[0]).Select(c => c.Name)));
            }
            Console.WriteLine($"  Valid: {manage.LicenseValid()}, expired: {manage.LicenseExpired()}, expires soon: {manage.LicenseExpireSoon()}");
        }
    }
}
