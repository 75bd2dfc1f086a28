/*
 * Runs WQL queries through ManagementObjectSearcherWrapper against ROOT\CIMV2 and checks the
 * result as a bindable collection whose ITypedList columns come from the first row. Rows opens a
 * scope and a searcher, returns the collection and disposes the searcher. Other tests check that
 * the searcher keeps its query and scope, and that bad syntax, unknown classes or unknown
 * properties throw ManagementException.
 */
using System.ComponentModel;
using System.Linq;
using System.Management;
using Cybelio.CIMTool.Types;
using Xunit;

namespace Cybelio.CIMTool.Tests
{
    // L4: run a WQL query and bind its rows (columns from the first row).
    public class QueryTests
    {
        static ManagementObjectCollectionWrapper Rows(string query)
        {
            var scope = new ManagementScopeWrapper(ScopeTests.CimV2);
            using (var searcher = new ManagementObjectSearcherWrapper(scope, new ObjectQueryWrapper(query)))
            {
                // The collection is returned from inside the using block, so callers read rows
                // after the searcher has been disposed.
                return searcher.Get();
            }
        }

        [Fact]
        public void QueryRowsBindWithColumnsFromTheFirstRow()
        {
            var rows = Rows("select * from Win32_Service where State = 'running' and ProcessId > 2000");

            var row = Assert.IsType<ManagementObjectWrapper>(rows.Single());
            Assert.Equal("Spooler", row["Name"]);
            PropertyDescriptorCollection columns = ((ITypedList)rows).GetItemProperties(null);
            Assert.Equal(row.Properties.Count, columns.Count);
            // The column descriptor reads the raw uint value from the row, and its PropertyType
            // matches that CLR type.
            Assert.Equal(2332u, columns["ProcessId"].GetValue(row));
            Assert.Equal(typeof(uint), columns["ProcessId"].PropertyType);
        }

        [Fact]
        public void SearcherKeepsItsQueryAndScope()
        {
            var scope = new ManagementScopeWrapper(ScopeTests.CimV2);
            var searcher = new ManagementObjectSearcherWrapper(scope, new WqlObjectQueryWrapper("select * from Win32_Process"), null);
            Assert.IsType<WqlObjectQueryWrapper>(searcher.Query);
            Assert.Equal("WQL", searcher.Query.QueryLanguage);
            Assert.Equal("CIMV2", searcher.Scope.Name);
            // With null passed as the third constructor argument, Get still runs, and two
            // Win32_Process rows are expected.
            Assert.Equal(2, searcher.Get().Count);
        }

        [Fact]
        public void InvalidQueryOrClassThrows()
        {
            Assert.Throws<ManagementException>(() => Rows("select from Win32_Service"));
            Assert.Throws<ManagementException>(() => Rows("select * from Win32_Service where Name ="));
            Assert.Throws<ManagementException>(() => Rows("select * from Win32_Missing"));
            Assert.Throws<ManagementException>(() => Rows("select Missing from Win32_Service"));
        }
    }
}
