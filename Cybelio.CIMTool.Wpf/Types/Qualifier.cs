/*
 * Leaf node for one WMI qualifier, wrapping a QualifierDataWrapper and exposing its flags and
 * value to the property grid. A string-array value is shown as one formatted string, kept in a
 * field until the value is set again. The node has no children, and its tree parent is the
 * qualifiers list that created it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Cybelio.CIMTool.Types;
using System.Collections;


namespace Cybelio.CIMTool.Wpf.Types
{
    public class Qualifier : NamedNodeBase
    {
        private QualifierDataWrapper data;
        private QualifiersBase qualifiers;
        /// <summary>
        /// Cache for the formatted array text; null means it has not been built yet or was cleared
        /// by the setter.
        /// </summary>
        private String strings;

        public Qualifier(QualifiersBase theQualifiers, QualifierDataWrapper theData)
        {
            data = theData;
            Name = data.Name;

            qualifiers = theQualifiers;
        }

        [Browsable(true)]
        public bool IsAmended 
        {
            get { return data.IsAmended; }
        }
        [Browsable(true)]
        public bool IsLocal 
        {
            get { return data.IsLocal; }
        }
        [Browsable(true)]
        public bool IsOverridable 
        {
            get { return data.IsOverridable; }
        }
        [Browsable(true)]
        public bool PropagatesToInstance 
        {
            get { return data.PropagatesToInstance; }
        }
        [Browsable(true)]
        public bool PropagatesToSubclass 
        {
            get { return data.PropagatesToSubclass; }
        }
        /// <summary>
        /// A string array is turned into quoted items joined with commas, so {"a","b"} becomes
        /// "a","b". The result is cached after the first read.
        /// </summary>
        [Browsable(true)]
        public object Value 
        { 
            get
            {
                // A null value is returned as null; any value that is not a string array is
                // returned unchanged.
                if ( data.Value != null )
                {
                    if ( data.Value is string[] )
                    {
                        if ( strings == null )
                        {
                            StringBuilder sb = new StringBuilder();
                            foreach ( var txt in (String[])data.Value )
                            {
                                // Items are not escaped, so a quote inside an item appears as is;
                                // an empty array gives an empty string.
                                sb.Append( String.Format( "\"{0}\",", txt) );
                                
                            }
                            strings = sb.ToString().TrimEnd( ',' );
                        }

                        return strings;
                    }
                }
                return data.Value;
            }
            
            // The comparison checks object identity, so an equal value that is boxed separately is
            // still written, and the cached strings are cleared.
            set 
            {
                if ( data.Value != value )
                {
                    data.Value = value;
                    strings = null;
                }
            }
        }

        protected override IList GetNodeChildren()
        {
            // Null children mark the qualifier as a leaf.
            return null;
        }

        protected override NodeBase GetNodeParent()
        {
            return qualifiers;
        }
    }
}
