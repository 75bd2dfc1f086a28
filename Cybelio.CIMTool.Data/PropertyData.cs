/*
 * Describes one property as its name, CIM type code, array and local flags, origin, qualifiers,
 * and a value kept as text. Because values of every type are stored as a string, Type is needed to
 * read Value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Cybelio.CIMTool.Data
{
    /// <summary>
    /// The numbers are not contiguous, so any cast to this enum must use exactly these values.
    /// Because the enum has no contract attributes, the data contract serializer writes its members
    /// by name, so a value not listed here cannot be serialized.
    /// </summary>
    public enum CimType
    {
        None = 0,
        SInt16 = 2,
        SInt32 = 3,
        Real32 = 4,
        Real64 = 5,
        String = 8,
        Boolean = 11,
        Object = 13,
        SInt8 = 16,
        UInt8 = 17,
        UInt16 = 18,
        UInt32 = 19,
        SInt64 = 20,
        UInt64 = 21,
        DateTime = 101,
        Reference = 102,
        Char16 = 103,
    }

    [Serializable]
    [DataContract()]
    public class PropertyData
    {
        string name;
        /// <summary>
        /// Until it is set, the type is None (0).
        /// </summary>
        CimType type;
        bool isArray;
        bool isLocal;
        string origin;
        List<QualifierData> qualifiers;
        string value;

        /// <summary>
        /// Only the qualifier list is created here; name, origin and value stay null until they are
        /// set.
        /// </summary>
        public PropertyData()
        {
            qualifiers = new List<QualifierData>();
        }
        [DataMember()]
        public string Name { get { return name; } set { if (name == value) return; name = value; } }
        [DataMember()]
        public CimType Type { get { return type; } set { if (type == value) return; type = value; } }
        [DataMember()]
        public bool IsArray { get { return isArray; } set { if (isArray == value) return; isArray = value; } }
        [DataMember()]
        public bool IsLocal { get { return isLocal; } set { if (isLocal == value) return; isLocal = value; } }
        [DataMember()]
        public string Origin { get { return origin; } set { if (origin == value) return; origin = value; } }
        [DataMember()]
        public List<QualifierData> Qualifiers { get { return qualifiers; } set { if (qualifiers == value) return; qualifiers = value; } }
        /// <summary>
        /// Inside the setter, this.value is the field and value is the incoming argument; in the
        /// getter, value refers to the field.
        /// </summary>
        [DataMember()]
        public string Value { get { return value; } set { if (this.value == value) return; this.value = value; } }

    }
}
