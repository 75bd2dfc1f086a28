/*
 * Checks the typed getter extension methods on the raw ManagementBaseObject unwrapped from the
 * operating system instance, including defaults, nullable results and the exception for a missing
 * name.
 */
using System;
using System.Management;
using Cybelio.CIMTool.Types;
using Cybelio.CIMTool.Utility;
using Xunit;

namespace Cybelio.CIMTool.Tests
{
    // L8: typed getters as extension methods on a management object.
    public class UtilityTests
    {
        [Fact]
        public void ExtensionGettersReadTypedValues()
        {
            var os = (ManagementBaseObject)((IObjectWrapper)ObjectTests.OperatingSystem()).InnerObject;

            Assert.Equal("SAMPLE", os.GetString("CSName"));
            Assert.Equal((short)60, os.GetInt16("CurrentTimeZone"));
            // FreePhysicalMemory read as sbyte gives the supplied default 9. QuantumLength gives
            // null and false. CSName read as a nullable TimeSpan gives null.
            Assert.Equal(9, os.GetSByte("FreePhysicalMemory", 9));
            Assert.Null(os.GetNullableUInt32("QuantumLength"));
            Assert.Equal(new TimeSpan(2, 3, 4, 5), os.GetTimeSpan("SystemUpTime"));
            Assert.Equal(2024, os.GetDateTime("LastBootUpTime").ToUniversalTime().Year);
            Assert.Null(os.GetNullableTimeSpan("CSName"));
            Assert.False(os.GetBoolean("QuantumLength"));
            Assert.Throws<ManagementException>(() => os.GetInt32("Missing"));
        }
    }
}
