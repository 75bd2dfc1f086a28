/*
 * Records one qualifier of a property: its name, its value as text, and five independent flags for
 * whether it is amended, local or overridable and whether it propagates to instances or
 * subclasses. The constructor does nothing, so every flag starts false and the name and value
 * start null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Cybelio.CIMTool.Data
{
    [Serializable]
    [DataContract()]
    public class QualifierData
    {
        bool isAmended;
        bool isLocal;
        /// <summary>
        /// Each flag is stored on its own, so no combination of flags is rejected.
        /// </summary>
        bool isOverridable;
        string name;
        bool propagatesToInstance;
        bool propagatesToSubclass;
        string value;

        public QualifierData()
        {
        }

        [DataMember()]
        public bool IsAmended { get { return isAmended; } set { if (isAmended == value) return; isAmended = value; } }
        [DataMember()]
        public bool IsLocal { get { return isLocal; } set { if (isLocal == value) return; isLocal = value; } }
        [DataMember()]
        public bool IsOverridable { get { return isOverridable; } set { if (isOverridable == value) return; isOverridable = value; } }
        [DataMember()]
        public string Name { get { return name; } set { if (name == value) return; name = value; } }
        [DataMember()]
        public bool PropagatesToInstance { get { return propagatesToInstance; } set { if (propagatesToInstance == value) return; propagatesToInstance = value; } }
        [DataMember()]
        public bool PropagatesToSubclass { get { return propagatesToSubclass; } set { if (propagatesToSubclass == value) return; propagatesToSubclass = value; } }
        /// <summary>
        /// As in the property record, this.value is the field and value is the setter argument;
        /// because strings compare by content, assigning an equal string is a no-op.
        /// </summary>
        [DataMember()]
        public string Value { get { return value; } set { if (this.value == value) return; this.value = value; } }
    }
}
