/*
 * Holds one operating-system snapshot as a serializable record and gives it value equality over
 * its content. Each payload property is written to JSON under a short numeric key. Equals,
 * GetHashCode and ToString all walk the same eleven payload properties in the same order. The
 * timestamp is left out of equality and hashing, so two snapshots with identical content but
 * different times compare equal and hash alike.
 */
namespace IXVEVO.TouchpointAnalyticsClient.DataClasses.OperatingSystem
{
    using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
    using IXVEVO.TouchpointAnalyticsClient.Commons.Objects.Attributes;
    using Newtonsoft.Json;
    using System;

    [DataClassKey("7.7")]
    public class OperatingSystemDataClass : DataClass
    {
        public override string ClassVersion => "2.1";

        public override DateTime DateTime { get; set; }

        /// <summary>
        /// The numeric JSON names are the serialized keys: renaming a property leaves the output
        /// unchanged, while changing a key number changes it.
        /// </summary>
        [JsonProperty("2")]
        public string Manufacturer { get; set; }
        [JsonProperty("3")]
        public string Name { get; set; }
        [JsonProperty("4")]
        public string Version { get; set; }
        [JsonProperty("5")]
        public int Locale { get; set; }
        [JsonProperty("6")]
        public int TimeZone { get; set; }
        [JsonProperty("7")]
        public string BootDevice { get; set; }
        [JsonProperty("9")]
        public string LatestDotNetVersion { get; set; }
        [JsonProperty("10")]
        public string WindowsID { get; set; }
        [JsonProperty("11")]
        public string OSType { get; set; }
        /// <summary>
        /// Nullable so that a failed WMI read can be recorded as absent rather than as zero.
        /// </summary>
        [JsonProperty("12")]
        public int? OperatingSystemSKU { get; set; }
        [JsonProperty("13")]
        public string OSRelease { get; set; }

        public override string ToString()
        {
            // Null strings and a null SKU concatenate as empty text, so a null Name shows as two
            // adjacent separators.
            return this.Manufacturer + "; " + this.Name + "; " + this.Version + "; " + this.Locale + "; " + this.TimeZone + "; " + this.BootDevice + "; "
                   + this.LatestDotNetVersion + "; " + this.WindowsID + "; " + this.OSType + "; " + this.OperatingSystemSKU + "; " + this.OSRelease;
        }

        /// <summary>
        /// Compares the eleven payload properties, using ordinal string equality; DateTime is not
        /// compared, and the static Equals treats two null SKUs as equal.
        /// </summary>
        protected bool Equals(OperatingSystemDataClass other)
        {
            return string.Equals(this.Manufacturer, other.Manufacturer) && string.Equals(this.Name, other.Name) && string.Equals(this.Version, other.Version) &&
                   this.Locale == other.Locale && this.TimeZone == other.TimeZone && string.Equals(this.BootDevice, other.BootDevice) &&
                   string.Equals(this.LatestDotNetVersion, other.LatestDotNetVersion) && string.Equals(this.WindowsID, other.WindowsID) &&
                   string.Equals(this.OSType, other.OSType) && Equals(this.OperatingSystemSKU, other.OperatingSystemSKU) && string.Equals(OSRelease, other.OSRelease);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Uses an exact type match rather than an is-check, so a subclass instance never
            // equals an instance of this class, even with identical fields.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((OperatingSystemDataClass) obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the repeated multiply by 397 wrap on overflow instead of throwing.
            // Null strings and a null SKU contribute 0, and DateTime is excluded, which keeps the
            // hash consistent with Equals.
            unchecked
            {
                int hashCode = this.Manufacturer != null ? this.Manufacturer.GetHashCode() : 0;
                // With Manufacturer null the seed is 0, so this step yields just Name's hash: (0 *
                // 397) ^ h = h.
                hashCode = (hashCode * 397) ^ (this.Name != null ? this.Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.Version != null ? this.Version.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ this.Locale;
                hashCode = (hashCode * 397) ^ this.TimeZone;
                hashCode = (hashCode * 397) ^ (this.BootDevice != null ? this.BootDevice.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.LatestDotNetVersion != null ? this.LatestDotNetVersion.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.WindowsID != null ? this.WindowsID.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.OSType != null ? this.OSType.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.OperatingSystemSKU.HasValue ? this.OperatingSystemSKU.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.OSRelease != null ? this.OSRelease.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
