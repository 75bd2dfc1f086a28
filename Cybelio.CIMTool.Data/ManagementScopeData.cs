/*
 * Describes a scope by name and path; the full scope adds its child namespaces and the classes
 * found in it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Cybelio.CIMTool.Data
{
    [Serializable]
    [DataContract()]
    public class ManagementScopeBaseData
    {
        string name;
        [DataMember()]
        public string Name { get { return name; } set { if (name == value) return; name = value; } }
        string path;
        [DataMember()]
        public string Path { get { return path; } set { if (path == value) return; path = value; } }

    }
    [Serializable]
    [DataContract()]
    public class ManagementScopeData : ManagementScopeBaseData
    {
        /// <summary>
        /// Child namespaces are stored as the base type, which carries only a name and a path, so
        /// an entry here holds no classes or namespaces of its own.
        /// </summary>
        List<ManagementScopeBaseData> namespaces;
        List<ManagementClassData> classes;

        public ManagementScopeData()
        {
            namespaces = new List<ManagementScopeBaseData>();
            classes = new List<ManagementClassData>();
        }
        /// <summary>
        /// Unlike the other setters, this one always assigns, but storing the same reference again
        /// gives the same result.
        /// </summary>
        [DataMember()]
        public List<ManagementScopeBaseData> Namespaces { get { return namespaces; } set { namespaces = value; } }
        [DataMember()]
        public List<ManagementClassData> Classes { get { return classes; } set { if (classes == value) return; classes = value; } }
    }
}
