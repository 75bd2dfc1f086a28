/*
 * Defines two serializable data-contract types: a base record that holds a list of property
 * records, and a tree of named nodes in which every child is itself a full tree. Both constructors
 * create empty lists, so a new instance never returns null for its collection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
namespace Cybelio.CIMTool.Data
{
    /// <summary>
    /// The KnownType attributes let the data contract serializer accept the derived object and
    /// class records wherever this base type is declared.
    /// </summary>
    [Serializable]
    [KnownType(typeof(ManagementObjectData))]
    [KnownType(typeof(ManagementClassData))]
    [KnownType(typeof(ManagementBaseObjectData))]
    [DataContract()]
    public class ManagementBaseObjectData
    {
        List<PropertyData> properties;
        public ManagementBaseObjectData()
        {
            properties = new List<PropertyData>();
        }
        [DataMember()]
        public List<PropertyData> Properties { get { return properties; } set { properties = value; } }
    }

    /// <summary>
    /// A class and its subclasses, each child a Hierarchy of its own.
    /// </summary>
    [Serializable]
    [DataContract()]
    public class Hierarchy
    {
        private string name_;
        private List<Hierarchy> children_;

        public Hierarchy()
        {
            children_ = new List<Hierarchy>();
        }
        [DataMember()]
        public string name { get { return name_; } set { if (name_ == value) return; name_ = value; } }
        /// <summary>
        /// The setter compares list references, so assigning the same list changes nothing, while a
        /// different list with equal contents replaces it.
        /// </summary>
        [DataMember()]
        public List<Hierarchy> children { get { return children_; } set { if (children_ == value) return; children_ = value; } }


    }
}
