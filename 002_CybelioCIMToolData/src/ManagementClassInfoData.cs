using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
namespace Cybelio.CIMTool.Data
{
    [Serializable]
    [DataContract()]
    public class ManagementClassInfoData
    {
        /// <summary>
        /// This class leaves no DataMember on SubClasses, so only BaseClass and Name cross a
        /// DataContract boundary.
        /// </summary>
        private string baseClass;
        private string name;

        private List<string> subClasses;

        public ManagementClassInfoData()
        {
            subClasses = new List<string>();
        }
        [DataMember()]
        public string BaseClass { get { return baseClass; } set { if (baseClass == value) return; baseClass = value; } }
        [DataMember()]
        public string Name { get { return name; } set { if (name == value) return; name = value; } }
        /// <summary>
        /// SubClasses is not a DataMember and is dropped by DataContract serialization. After such
        /// a round trip it is null, because the constructor does not run.
        /// </summary>
        public List<string> SubClasses { get { return subClasses; } set { if (subClasses == value) return; subClasses = value; } }
    }
}
