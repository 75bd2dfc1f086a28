/*
 * Adds two levels on top of the base property record: an object record that adds a path, and a
 * class record that adds its own name, its base class name, and the names of its subclasses and
 * related classes. Classes refer to each other only by name strings, so following a link means
 * finding another record with that name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Cybelio.CIMTool.Data
{
    [Serializable]
    [KnownType(typeof(ManagementClassData))]
    [KnownType(typeof(ManagementObjectData))]
    [DataContract]
    public class ManagementObjectData : ManagementBaseObjectData
    {
        string path;
        [DataMember()]
        public string Path { get { return path; } set { if (path == value) return; path = value; } }
    }

    [Serializable]
    [DataContract()]
    public class ManagementClassData : ManagementObjectData
    {
        string name;
        string baseClass;

        List<string> subClasses;
        List<string> relatedClasses;


        /// <summary>
        /// The base constructor runs first, so the inherited property list exists. Name and
        /// BaseClass start as empty strings, while the inherited Path stays null until it is set.
        /// </summary>
        public ManagementClassData() : base()
        {
            baseClass = String.Empty;
            name = String.Empty;

            subClasses = new List<string>();
            relatedClasses = new List<string>();
        }

        [DataMember()]
        public string Name { get { return name; } set { if (name == value) return; name = value; } }
        [DataMember()]
        public string BaseClass { get { return baseClass; } set { if (baseClass == value) return; baseClass = value; } }
        [DataMember()]
        public List<string> SubClasses { get { return subClasses; } set { if (subClasses == value) return; subClasses = value; } }
        [DataMember()]
        public List<string> RelatedClasses { get { return relatedClasses; } set { if (relatedClasses == value) return; relatedClasses = value; } }
    }
}
