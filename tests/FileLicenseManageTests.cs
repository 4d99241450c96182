/*
 * FileLicenseManage: the key kept in License.json in the working folder.
 */
using System;
using System.IO;
using MelsaZo.License;
using Xunit;

namespace MelsaZo.Tests
{
    public class FileLicenseManageTests
    {
        [Fact]
        public void SaveThenLoad_KeyFailingTheEmbeddedCheck_GivesDefaultLicence()
        {
            // Clearing the cached licence keeps Load from answering with one left by an earlier
            // test.
            TestDb.Reset();
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            string previous = Directory.GetCurrentDirectory();
            // The manager reads and writes License.json in the current directory, so the test
            // works in a fresh temp folder; the finally block restores the directory and deletes
            // the folder even when an assertion fails.
            Directory.SetCurrentDirectory(folder);
            try
            {
                var manage = new FileLicenseManage();
                // Save answers 1 and writes the raw key text into the file.
                Assert.Equal(1, manage.Save("abc|signed=def", "u1"));
                Assert.Contains("abc|signed=def", File.ReadAllText(Path.Combine(folder, "License.json")));

                var license = manage.Load();
                // For this key the file manager gives the default licence, whose first company
                // code is a single space, while DBLicenseManage gives null for the same key.
                Assert.Equal(" ", license.LicensedCompanies[0].Code);
                // Load also keeps the same object as CurrentLicense.
                Assert.Same(license, manage.CurrentLicense);
                Assert.True(manage.LicenseExpired());
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
                Directory.Delete(folder, true);
            }
        }
    }
}
