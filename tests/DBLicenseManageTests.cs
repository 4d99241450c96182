/*
 * DBLicenseManage: the stored row, validity, the language sync, expiry dates and
 * this machine's hardware string.
 */
using System;
using System.Linq;
using MelsaZo.License;
using MelsaZo.Models;
using Xunit;

namespace MelsaZo.Tests
{
    public class DBLicenseManageTests
    {
        public DBLicenseManageTests()
        {
            // xUnit builds a new instance of this class for each test, so this reset runs before
            // every test and each one starts with empty tables and no cached licence or validity
            // result left by an earlier test.
            TestDb.Reset();
        }

        [Fact]
        public void GetHardwareInfo_GivesCpuAndDiskIds()
        {
            string hardware = new DBLicenseManage().GetHardwareInfo();

            // The hardware string is expected as exactly two '|'-separated parts, a CPU id and a
            // disk id, neither of them blank.
            string[] ids = hardware.Split('|');
            Assert.Equal(2, ids.Length);
            Assert.All(ids, id => Assert.False(string.IsNullOrWhiteSpace(id)));
            // A second manager must give the same string, because Save stores it as the row's
            // RequestSN and later calls have to find that row again.
            Assert.Equal(hardware, new DBLicenseManage().GetHardwareInfo());
        }

        [Fact]
        public void LoadAndSave_KeepThisMachinesRow()
        {
            using (var context = new LicenseContext())
            {
                // The ID and Name are fixed so that the default licence, which takes its system id
                // and name from the first catalogue row, can be matched against them.
                context.SystemCatalogs.Add(new SystemCatalog { ID = "SYS1", Name = "Catalog" });
                context.SaveChanges();
            }
            var manage = new DBLicenseManage();

            // No licence row is stored yet, so Load answers the default licence.
            var license = manage.Load();
            Assert.Equal("SYS1", license.SystemId);
            Assert.Equal("Catalog", license.SystemName);

            // The first Save adds one row for this machine, holding the key and the creating user;
            // UpdateUser stays null.
            manage.Save("key1", "u1");
            using (var context = new LicenseContext())
            {
                var row = context.LicenseConfigs.Single();
                Assert.Equal(manage.GetHardwareInfo(), row.RequestSN);
                Assert.Equal("key1", row.License);
                Assert.Equal("u1", row.CreateUser);
                Assert.Null(row.UpdateUser);
            }

            // A second Save on the same machine rewrites that same row, so Single still finds one:
            // License, UpdateUser and UpdateTime change, and CreateUser keeps "u1".
            manage.Save("key2", "u2");
            using (var context = new LicenseContext())
            {
                var row = context.LicenseConfigs.Single();
                Assert.Equal("key2", row.License);
                Assert.Equal("u1", row.CreateUser);
                Assert.Equal("u2", row.UpdateUser);
                Assert.NotNull(row.UpdateTime);
            }
        }

        [Fact]
        public void RefusedKey_GivesNoLicence()
        {
            var manage = new DBLicenseManage();
            // The key has the "|signed=" form but can't verify, so the database manager's Load
            // gives null rather than the default licence.
            manage.Save("abc|signed=def", "u1");

            Assert.Null(manage.Load());
            Assert.Null(manage.CurrentLicense);
            Assert.False(manage.LicenseValid());
            // With no licence the expire date is about now; a minute each way absorbs the time
            // between the call and the check.
            Assert.InRange(manage.GetExpireDate(), DateTimeOffset.Now.AddMinutes(-1), DateTimeOffset.Now.AddMinutes(1));
        }

        [Fact]
        public void DefaultLicence_IsExpiredAndDisablesLanguages()
        {
            using (var context = new LicenseContext())
            {
                // Two enabled LanguageType rows and one row of another type, so the check below
                // can show that only LanguageType rows are switched.
                context.Parameters.Add(new Parameter { ParameterTypeID = "LanguageType", ParameterCode = "zh", Status = "1" });
                context.Parameters.Add(new Parameter { ParameterTypeID = "LanguageType", ParameterCode = "en", Status = "1" });
                context.Parameters.Add(new Parameter { ParameterTypeID = "OtherType", ParameterCode = "x", Status = "1" });
                context.SaveChanges();
            }
            // No key is saved, so every call below works on the default licence.
            var manage = new DBLicenseManage();

            Assert.False(manage.LicenseValid());
            Assert.True(manage.LicenseExpired());
            // A licence that has already expired isn't counted as expiring soon.
            Assert.False(manage.LicenseExpireSoon());
            // For this licence the stop date falls 15 days after the expire date.
            Assert.Equal(manage.GetExpireDate().AddDays(15), manage.GetStopDate());
            using (var context = new LicenseContext())
            {
                // The default licence switches every LanguageType row to "0" and leaves the other
                // type at "1".
                Assert.All(context.Parameters.Where(f => f.ParameterTypeID == "LanguageType").ToList(), f => Assert.Equal("0", f.Status));
                Assert.Equal("1", context.Parameters.Single(f => f.ParameterTypeID == "OtherType").Status);
            }
        }
    }
}
