/*
 * Reads property metadata from classes in the repository the tests run against and checks what the
 * wrappers derive from qualifiers: key, nullability, write access, value lists, bit maps,
 * intervals and the .NET type. ClassTests.Class gets a class by name. The Shop class is opened
 * directly with its own scope. Further tests check the flags that qualifier flavors set, the
 * export of a property into Data.PropertyData, and how the Value setter treats wrapped objects and
 * plain values.
 */
using System;
using System.Linq;
using Cybelio.CIMTool.Types;
using Xunit;

namespace Cybelio.CIMTool.Tests
{
    // L3: a property: type, array, key, nullable, read/write, interval, class of a ref/object,
    // Values/ValueMap/BitValues/BitMap, .NET type, export.
    public class PropertyTests
    {
        [Fact]
        public void PropertyReadsItsQualifiers()
        {
            var disk = ClassTests.Class("Win32_LogicalDisk").Properties;

            Assert.True(disk["DeviceID"].IsKey);
            Assert.False(disk["DeviceID"].IsNullable);
            Assert.Equal("CIM_LogicalDevice", disk["DeviceID"].Origin);
            Assert.True(disk["VolumeName"].Write);
            Assert.False(disk["Size"].Write);
            Assert.True(disk["FreeSpace"].IsGauge);
            // DriveType has seven Values entries but an empty ValueMap, so the test expects
            // GetValueMap to stay empty and not to build indexes from Values.
            Assert.Equal(7, disk["DriveType"].GetValues().Count);
            Assert.Empty(disk["DriveType"].GetValueMap());
            // BitValues returns the raw qualifier text, quoted and comma-joined, while GetBitMap
            // returns the separate entries.
            Assert.Equal("\"Read\",\"Write\",\"Execute\"", disk["AccessMask"].BitValues);
            Assert.Equal(new[] { "0", "1", "4" }, disk["AccessMask"].GetBitMap());
            Assert.True(disk["PowerManagementCapabilities"].IsArray);
            Assert.Equal("Indexed", disk["PowerManagementCapabilities"].ArrayType);
            Assert.Equal(typeof(UInt16[]), disk["PowerManagementCapabilities"].GetDotNetType());
            Assert.Equal(typeof(char), disk["DriveLetter"].GetDotNetType());
            Assert.Equal("Caption", disk["Caption"].DisplayName);
            Assert.Equal("Size", disk["Size"].DisplayName);

            // Shop_Item lives in another namespace, so it is read through an explicit scope, path
            // and default get options instead of ClassTests.Class.
            var id = new ManagementClassWrapper(new ManagementScopeWrapper(@"\\.\ROOT\Shop"), new ManagementPathWrapper("Shop_Item"), new System.Management.ObjectGetOptions()).Properties["Id"];
            Assert.True(id.IsKey);
            Assert.False(id.IsNullable);
            Assert.True(id.Write);
            Assert.Equal("The id.", id.Description);
        }

        [Fact]
        public void DateTimesIntervalsRefsAndObjects()
        {
            var os = ClassTests.Class("Win32_OperatingSystem").Properties;
            // SystemUpTime is expected to be an interval, while LastBootUpTime is a point in time,
            // so it is not one.
            Assert.True(os["SystemUpTime"].IsInterval);
            Assert.False(os["LastBootUpTime"].IsInterval);
            Assert.False(os["CSName"].IsNullable);
            Assert.True(os["Version"].Required);
            Assert.False(os["CSName"].Required);

            Assert.Equal("Win32_BaseService", ClassTests.Class("Win32_DependentService").Properties["Antecedent"].PropertyClassName);
            Assert.Equal(Types.CimType.Reference, ClassTests.Class("Win32_DependentService").Properties["Antecedent"].Type);
            var startup = ClassTests.Class("Win32_Process").Properties["StartupInfo"];
            Assert.Equal(Types.CimType.Object, startup.Type);
            Assert.Equal("Win32_ProcessStartup", startup.PropertyClassName);
            // After an embedded instance is assigned, the expected .NET type of the Object
            // property is the wrapper class.
            startup.Value = ClassTests.Class("Win32_ProcessStartup").CreateInstance();
            Assert.Equal(typeof(ManagementObjectWrapper), startup.GetDotNetType());
            // A property that is neither a reference nor an embedded object gives an empty
            // PropertyClassName, not null.
            Assert.Equal("", ClassTests.Class("Win32_Process").Properties["Handle"].PropertyClassName);
        }

        [Fact]
        public void QualifierFlagsFollowTheirFlavors()
        {
            var service = ClassTests.Class("Win32_Service");
            var description = service.Qualifiers["Description"];
            // Description on Win32_Service is defined on the class itself and is flavored to reach
            // subclasses but not instances.
            Assert.True(description.IsLocal);
            Assert.True(description.PropagatesToSubclass);
            Assert.False(description.PropagatesToInstance);
            var key = service.Properties["Name"].Qualifiers["key"];
            // The key qualifier on Name is not local to Win32_Service, and its flavor does not
            // allow an override.
            Assert.False(key.IsLocal);
            Assert.False(key.IsOverridable);
            Assert.True(ClassTests.Class("CIM_Service").Properties["Started"].Qualifiers["Description"].IsAmended);
        }

        [Fact]
        public void PropertyExportsAndKeepsUnwrappedValues()
        {
            // The first disk instance supplies a real array value to export.
            var capabilities = ClassTests.Class("Win32_LogicalDisk").GetInstances()[0].Properties["PowerManagementCapabilities"];
            var data = new Data.PropertyData();
            capabilities.AssignTo(data);
            Assert.Equal(Data.CimType.UInt16, data.Type);
            Assert.True(data.IsArray);
            // The exported Value is the text an array gives from ToString, its type name, and not
            // the element values.
            Assert.Equal("System.UInt16[]", data.Value);
            Assert.Contains(data.Qualifiers, q => q.Name == "CIMTYPE" && q.Value == "uint16");

            var process = ClassTests.Class("Win32_Process").CreateInstance();
            // Assigning a wrapper instance stores a different ManagementObjectWrapper, not the
            // same reference, while a plain string is stored as it is.
            capabilities.Value = process;
            Assert.IsType<ManagementObjectWrapper>(capabilities.Value);
            Assert.NotSame(process, capabilities.Value);
            capabilities.Value = "text";
            Assert.Equal("text", capabilities.Value);
        }
    }
}
