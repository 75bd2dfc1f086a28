/*
 * Holds a class's name, the name of its base class and the names of its subclasses as plain
 * strings, in a form DataContract serialization can write and read back.
 */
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
        /// Each setter returns early when the new value equals the stored one; for strings that
        /// compares text, but for this list only the reference.
        /// </summary>
        [DataMember()]
        public List<string> SubClasses { get { return subClasses; } set { if (subClasses == value) return; subClasses = value; } }
    }
}
