/*
 * Checks OperatingSystemDataClass's JSON form and value semantics: serializing writes each field
 * under a numeric key and reads back equal, while Equals, GetHashCode and ToString leave DateTime
 * out.
 */
namespace IXVEVO.TouchpointAnalyticsClient.Tests
{
    using IXVEVO.TouchpointAnalyticsClient.DataClasses.OperatingSystem;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using Xunit;

    public class OperatingSystemDataClassTests
    {
        /// <summary>
        /// Builds a fresh snapshot on each call, so a test can change one copy and compare it with
        /// an untouched one.
        /// </summary>
        private static OperatingSystemDataClass Snapshot() => new OperatingSystemDataClass
        {
            Manufacturer = "Microsoft Corporation", Name = "Microsoft Windows 10 Pro", Version = "10.0.19045.3803", Locale = 1033, TimeZone = 60,
            BootDevice = @"\Device\HarddiskVolume1", LatestDotNetVersion = "4.8.04084", WindowsID = "00330-80000-00000-AA123", OSType = "64",
            OperatingSystemSKU = 48, OSRelease = "22H2", DateTime = new DateTime(2026, 12, 1, 8, 0, 0)
        };

        [Fact]
        public void JsonCarriesTheShortKeysAndReadsBackEqual()
        {
            var json = JsonConvert.SerializeObject(Snapshot());
            // Json.NET parses JSON integers as long, so the numeric fields are expected as long
            // literals for Assert.Equal to match.
            var expected = new Dictionary<string, object>
            {
                ["2"] = "Microsoft Corporation", ["3"] = "Microsoft Windows 10 Pro", ["4"] = "10.0.19045.3803", ["5"] = 1033L, ["6"] = 60L,
                ["7"] = @"\Device\HarddiskVolume1", ["9"] = "4.8.04084", ["10"] = "00330-80000-00000-AA123", ["11"] = "64", ["12"] = 48L, ["13"] = "22H2"
            };

            foreach (var pair in expected)
            {
                // The JSON is parsed anew for each key; a missing key gives null, and the read of
                // Value then throws NullReferenceException instead of failing the assertion.
                Assert.Equal(pair.Value, ((JValue) JObject.Parse(json)[pair.Key]).Value);
            }

            // This equality uses the class's own Equals, so the round trip is proved only for the
            // fields Equals compares, not for DateTime.
            Assert.Equal(Snapshot(), JsonConvert.DeserializeObject<OperatingSystemDataClass>(json));
        }

        [Fact]
        public void SnapshotsCompareByValueLeavingDateTimeOut()
        {
            var later = Snapshot();
            later.DateTime = later.DateTime.AddDays(1);

            // A snapshot a day later still equals the original, and its hash code matches, because
            // DateTime takes no part in either.
            Assert.Equal(Snapshot(), later);
            Assert.Equal(Snapshot().GetHashCode(), later.GetHashCode());
            Assert.Equal("Microsoft Corporation; Microsoft Windows 10 Pro; 10.0.19045.3803; 1033; 60; \\Device\\HarddiskVolume1; 4.8.04084; 00330-80000-00000-AA123; 64; 48; 22H2", later.ToString());

            // Setting the nullable SKU to null must break equality, so null counts as a value of
            // its own.
            later.OperatingSystemSKU = null;
            Assert.NotEqual(Snapshot(), later);
        }
    }
}
