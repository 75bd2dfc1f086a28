/*
 * Tests reading and writing instance values through ManagementObjectWrapper: typed getters with
 * defaults and nulls, and the indexer's wrapping of embedded objects. It also covers reloading
 * with Get, qualifier access, MOF text and the descriptors a property grid sees. OperatingSystem
 * fetches the single Win32_OperatingSystem instance. The Win32_Process tests edit an instance and
 * then call Get to reload it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Management;
using Cybelio.CIMTool.Types;
using Xunit;

namespace Cybelio.CIMTool.Tests
{
    // L5: read and write an object's values.
    public class ObjectTests
    {
        internal static ManagementObjectWrapper OperatingSystem()
        {
            // Single throws unless the class has exactly one instance.
            return (ManagementObjectWrapper)ClassTests.Class("Win32_OperatingSystem").GetInstances().Single();
        }

        [Fact]
        public void TypedGettersReadValuesWithDefaultsAndNulls()
        {
            var os = OperatingSystem();

            // The indexer finds csname for CSName, so property names match regardless of case.
            Assert.Equal("SAMPLE", os["csname"]);
            Assert.Equal("Win32_OperatingSystem", os["__CLASS"]);
            Assert.Equal(4194304UL, os.GetUInt64("FreePhysicalMemory"));
            Assert.Equal(60, os.GetByte("CurrentTimeZone"));
            // FreePhysicalMemory holds 4194304, beyond the byte range, so GetByte returns the
            // passed 7 and GetNullableByte returns null instead of throwing.
            Assert.Equal(7, os.GetByte("FreePhysicalMemory", 7));
            Assert.Null(os.GetNullableByte("FreePhysicalMemory"));
            Assert.Equal(5, os.GetInt32("QuantumLength", 5));
            Assert.Null(os.GetNullableInt64("PagingBalance"));
            Assert.Null(os.GetString("QuantumLength"));
            // The result is converted with ToUniversalTime before comparing, so the check holds in
            // any time zone.
            Assert.Equal(new DateTime(2024, 12, 1, 8, 0, 0, DateTimeKind.Utc), os.GetDateTime("LastBootUpTime").ToUniversalTime());
            Assert.Equal(new TimeSpan(2, 3, 4, 5), os.GetTimeSpan("SystemUpTime"));
            Assert.Null(os.GetNullableDateTime("CSName"));
            // Asking for a datetime where the value is an interval, or the reverse, gives
            // DateTime.MinValue or the passed default rather than an exception, while a missing
            // property throws.
            Assert.Equal(DateTime.MinValue, os.GetDateTime("SystemUpTime"));
            Assert.Equal(TimeSpan.FromHours(1), os.GetTimeSpan("LastBootUpTime", TimeSpan.FromHours(1)));
            Assert.True(os.GetBoolean("CSName", true));
            Assert.Throws<ManagementException>(() => os.GetString("Missing"));
        }

        [Fact]
        public void IndexerWrapsAndUnwrapsObjectsAndGetReloads()
        {
            var process = (ManagementObjectWrapper)ClassTests.Class("Win32_Process").GetInstances()[0];
            var startup = ClassTests.Class("Win32_ProcessStartup").CreateInstance();
            process["StartupInfo"] = startup;
            // Setting a wrapper stores the embedded object, and reading the property back yields a
            // ManagementObjectWrapper again.
            var stored = Assert.IsType<ManagementObjectWrapper>(process["StartupInfo"]);
            Assert.Equal("Win32_ProcessStartup", stored["__CLASS"]);
            process.SetPropertyValue("ThreadCount", 3);
            // The int 3 is stored as the property's uint32 type, and text that cannot convert
            // throws ManagementException.
            Assert.Equal(3u, process.GetPropertyValue("ThreadCount"));
            Assert.Throws<ManagementException>(() => process["ThreadCount"] = "many");

            // The path names the machine itself rather than the dot.
            Assert.Equal(@"\\" + Environment.MachineName + @"\ROOT\CIMV2:Win32_Process.Handle=""4""", process.Path.Path);
            Assert.Equal("CIMV2", process.Scope.Name);
            // Get reloads the object from the repository and drops unsaved edits: ThreadCount
            // returns to 120 and StartupInfo to null.
            process.Get();
            Assert.Equal(120u, process["ThreadCount"]);
            Assert.Null(process["StartupInfo"]);

            // A blank wrapper given only a Path loads everything on Get, with as many properties,
            // descriptors and qualifiers as the original.
            var loaded = new ManagementObjectWrapper();
            loaded.Path = process.Path;
            loaded.Get();
            Assert.Equal("4", loaded["Handle"]);
            Assert.Equal(process.Properties.Count, loaded.Properties.Count);
            Assert.Equal(process.Properties.Count, TypeDescriptor.GetProperties(loaded).Count);
            Assert.Equal(process.Qualifiers.Count, loaded.Qualifiers.Count);
            Assert.Equal("Win32_Process", loaded.SystemProperties["__CLASS"].Value);

            var scoped = new ManagementObjectWrapper();
            scoped.Scope = new ManagementScopeWrapper(@"\\.\ROOT\DEFAULT");
            // Changing the scope's Path after the scope was assigned still redirects Get, so the
            // relative path resolves in CIMV2, not DEFAULT.
            scoped.Scope.Path = new ManagementPathWrapper(@"\\.\ROOT\CIMV2");
            scoped.Path = new ManagementPathWrapper(@"Win32_Process.Handle=""4""");
            scoped.Get();
            Assert.Equal("4", scoped["Handle"]);
        }

        [Fact]
        public void QualifierValuesAndMofText()
        {
            var process = ClassTests.Class("Win32_Process");
            Assert.Equal(256, process.GetPropertyQualifierValue("Handle", "MaxLen"));
            Assert.Equal(true, process.GetQualifierValue("SupportsCreate"));
            process.SetQualifierValue("Description", "Processes");
            process.SetPropertyQualifierValue("Handle", "MaxLen", 64);
            Assert.Equal("Processes", process.GetQualifierValue("Description"));
            Assert.Equal(64, process.GetPropertyQualifierValue("Handle", "MaxLen"));
            // Qualifier edits show in the MOF text of the same wrapper, as MaxLen(64) does.
            Assert.Contains("class Win32_Process : CIM_LogicalElement", process.GetText(TextFormat.Mof));
            Assert.Contains("[key, read, MaxLen(64)] string Handle;", process.GetText(TextFormat.Mof));
            Assert.Contains("\tCSName = \"SAMPLE\";", OperatingSystem().GetText(TextFormat.Mof));
        }

        [Fact]
        public void PropertyGridShowsOneRowPerProperty()
        {
            var os = OperatingSystem();
            PropertyDescriptorCollection rows = TypeDescriptor.GetProperties(os);

            Assert.Equal(os.Properties.Count, rows.Count);
            Assert.Equal(typeof(ulong), rows["FreePhysicalMemory"].PropertyType);
            Assert.Equal("10.0", rows["Version"].GetValue(os));
            Assert.Equal(new[] { "en-US", "fr-FR" }, (string[])rows["MUILanguages"].GetValue(os));
            // The wrapper's converter is ExpandableObjectConverter, so a property grid can expand
            // it.
            Assert.Equal(typeof(ExpandableObjectConverter), TypeDescriptor.GetConverter(os).GetType());
        }
    }
}
