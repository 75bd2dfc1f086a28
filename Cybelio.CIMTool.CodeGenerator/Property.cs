/*
 * Generates the C# member for one CIM property of a generated class, plus an enumeration when the
 * property carries Values/ValueMap or BitValues/BitMap lists. GeneratePropertyEnums has to run
 * before GenerateManagementCode for that enumeration to be used, because the enum branch reads the
 * field it sets. ResolveDuplicates sets the flag that makes GenerateManagementCode skip a property
 * a base class already declares. Object, reference and enum-typed properties are written as raw C#
 * snippet text, and all others are built as CodeDom property members. The generated accessors call
 * getter or setter helpers whose names are chosen from the CIM type and the array, nullable and
 * interval flags, passing the property key as a string literal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Management;

namespace Cybelio.CIMTool.CodeGenerator
{
    /// <summary>
    /// Code model for one property of a generated class. Its parent element is the owning Class,
    /// and its output goes into that class's CodeTypeDeclaration.
    /// </summary>
    public class Property : NamedElement
    {
        /// <summary>
        /// Wrapped CIM property metadata: type, flags, qualifiers and the value lists. It is set
        /// once in the constructor and never null.
        /// </summary>
        Types.PropertyDataWrapper propertyData;
        /// <summary>
        /// Set only by ResolveDuplicates. While true, GenerateManagementCode adds no member.
        /// </summary>
        bool isInherited;
        /// <summary>
        /// Stays null unless GeneratePropertyEnums finds usable value or bit lists. Its being
        /// non-null is what routes generation to the enum snippet branch.
        /// </summary>
        PropertyEnumeration enumeration;

        /// <summary>
        /// The owning class is handed to the base as the parent. A null property wrapper is
        /// rejected at once, so later code can read PropertyData without checks.
        /// </summary>
        public Property( Class theClass, Types.PropertyDataWrapper thePropertyData ) : base( theClass )
        {
            if( thePropertyData == null )
            {
                throw new ArgumentNullException( "thePropertyData" );
            }

            propertyData = thePropertyData;
        }

             
        public Types.PropertyDataWrapper PropertyData
        {
            get { return propertyData; }
        }

        /// <summary>
        /// The parent cast back to Class. This relies on the constructor having received a Class as
        /// the parent.
        /// </summary>
        public Class Class
        {
            get { return (Class)Parent; }
        }

        /// <summary>
        /// Shortcut to the namespace of the owning class. It is used to resolve referenced class
        /// names and to find the object factory.
        /// </summary>
        private Namespace Namespace
        {
            get { return Class.Namespace; }
        }

        /// <summary>
        /// Marks the property as inherited when a base class already has a property with the same
        /// key; an inherited property generates no member, the base class's is used.
        /// </summary>
        public override void ResolveDuplicates()
        {
            if( Class.FindInheritedPropertyByKey( Key ) != null )
            {
                isInherited = true;
            }
        }


        /// <summary>
        /// Emits this property into the class's type declaration unless ResolveDuplicates has
        /// marked it inherited. Calling it twice adds the member twice.
        /// </summary>
        public override void GenerateManagementCode()
        {
            if( !isInherited )
            {
                GenerateManagementProperties();
            }
        }


        /// <summary>
        /// Adds a DisplayNameAttribute carrying DisplayName in every case. A DescriptionAttribute
        /// is added only when the description has non-whitespace text, so a blank description
        /// leaves just the one attribute.
        /// </summary>
        private void AddCustomAttributes( System.CodeDom.CodeTypeMember codeTypeMember)
        {
            System.CodeDom.CodeAttributeDeclarationCollection customAttributes = codeTypeMember.CustomAttributes;

            customAttributes.Add( new System.CodeDom.CodeAttributeDeclaration( new System.CodeDom.CodeTypeReference( typeof(System.ComponentModel.DisplayNameAttribute) ), new System.CodeDom.CodeAttributeArgument( new System.CodeDom.CodePrimitiveExpression( DisplayName ) ) ) );
            var description = Description;
            if (!string.IsNullOrWhiteSpace(description))
            {
                customAttributes.Add(new System.CodeDom.CodeAttributeDeclaration(new System.CodeDom.CodeTypeReference(typeof(System.ComponentModel.DescriptionAttribute)), new System.CodeDom.CodeAttributeArgument(new System.CodeDom.CodePrimitiveExpression(description))));
            }
        }

        /// <summary>
        /// CodeDom writes no attributes for a snippet member, so a snippet gets the attributes of
        /// AddCustomAttributes in its own text, in C# as the rest of the snippet.
        /// </summary>
        private void AppendCustomAttributes( StringBuilder sb, string indent )
        {
            // Throwaway member that exists only so AddCustomAttributes can fill its attribute
            // collection. It is never added to any type.
            var attributes = new System.CodeDom.CodeSnippetTypeMember();
            AddCustomAttributes( attributes );
            foreach( System.CodeDom.CodeAttributeDeclaration attribute in attributes.CustomAttributes )
            {
                // Each argument expression is turned into source text by
                // CodeProvider.GetCSharpText and the results are joined with ", ".
                var arguments = attribute.Arguments.Cast<System.CodeDom.CodeAttributeArgument>().Select( argument => CodeProvider.GetCSharpText( argument.Value ) );
                // BaseType of a reference built from typeof is the full type name, so a line reads
                // like [System.ComponentModel.DisplayNameAttribute("Caption")].
                sb.AppendLine( indent + "[" + attribute.AttributeType.BaseType + "(" + string.Join( ", ", arguments ) + ")]" );
            }
        }

        /// <summary>
        /// Chooses between three output shapes. Object and Reference types become a snippet that
        /// wraps management objects in generated classes. Properties with an enumeration become a
        /// snippet that casts to and from the enum. Everything else becomes a CodeDom property that
        /// calls a typed getter and setter directly.
        /// </summary>
        public void GenerateManagementProperties()
        {
            if (PropertyData.Type == Types.CimType.Object || PropertyData.Type == Types.CimType.Reference )
            {
                string getterFunctionName = GetGetterFunctionName();
                string setterFunctionName = GetSetterFunctionName();
                // The generated code converts each ManagementObject through the namespace's class
                // factory. For example, a factory named Factory yields calls to
                // Factory.CreateObject.
                string objectFactoryName = Namespace.NamespaceClassFactory.Name + ".CreateObject";
                string indent = "        ";
                StringBuilder sb = new StringBuilder();
                AppendCustomAttributes( sb, indent );
                // The CIM class name of the referenced object is mapped to the generated element's
                // name through the namespace's element table. A blank name, or one missing from
                // the table, falls back to BaseElement.
                string propertyClassName = PropertyData.PropertyClassName;
                if( string.IsNullOrWhiteSpace( propertyClassName ) )
                {
                    propertyClassName = "BaseElement";
                }
                else
                {
                    NamedElement element;
                    if( Namespace.Elements.TryGetValue( propertyClassName, out element ) )
                    {
                        propertyClassName = element.Name;
                    }
                    else
                    {
                        propertyClassName = "BaseElement";
                    }
                }
                
                // Literal text pasted into the factory call, not a bool value. It is "true" only
                // for Reference-typed properties.
                var isReference = "false";
                if( PropertyData.Type == Types.CimType.Reference )
                {
                    isReference = "true";
                }

                // An array property gets a getter at most; this branch does not consult the Write
                // flag. The getter fetches all objects for the key and wraps each one through the
                // factory into a BindingListEx.
                if( PropertyData.IsArray )
                {
                    sb.AppendLine( indent + "public BindingListEx<" + propertyClassName + "> " + Name );
                    sb.AppendLine( indent + "{" );
                    if( PropertyData.Read )
                    {
                        sb.AppendLine( indent + "    get" );
                        sb.AppendLine( indent + "    {" );
                        sb.AppendLine( indent + "        System.Management.ManagementObject[] managementObjects = " + getterFunctionName + "(\"" + Key + "\");" );
                        sb.AppendLine( indent + "        BindingListEx<" + propertyClassName + "> elements = new BindingListEx<" + propertyClassName + ">();" );
                        sb.AppendLine( indent + "        foreach( System.Management.ManagementObject managementObject in managementObjects )" );
                        sb.AppendLine( indent + "        {" );
                        sb.AppendLine( indent + "            " + propertyClassName + " element = (" + propertyClassName + ")" + objectFactoryName + "( managementObject, " + isReference + ");" );
                        sb.AppendLine( indent + "            elements.Add(element);" );
                        sb.AppendLine( indent + "        }" );
                        sb.AppendLine( indent + "        return elements;" );
                        sb.AppendLine( indent + "    }" );
                    }
                    sb.AppendLine( indent + "}" );
                }
                else
                {
                    // A single object property returns the factory-wrapped object for the key.
                    sb.AppendLine( indent + "public " + propertyClassName + " " + Name );
                    sb.AppendLine( indent + "{" );                    
                    if( PropertyData.Read )
                    {
                        sb.AppendLine( indent + "    get" );
                        sb.AppendLine( indent + "    {" );
                        sb.AppendLine( indent + "        System.Management.ManagementObject managementObject = " + getterFunctionName + "(\"" + Key + "\");" );
                        sb.AppendLine( indent + "        " + propertyClassName + " element = (" + propertyClassName + ")" + objectFactoryName + "( managementObject, " + isReference + ");" );
                        sb.AppendLine( indent + "        return element;" );
                        sb.AppendLine( indent + "    }" );
                    }

                    // The setter passes the ManagementObject of the assigned element, so the
                    // generated class must expose a ManagementObject member.
                    if( PropertyData.Write )
                    {
                        sb.AppendLine( indent + "    set" );
                        sb.AppendLine( indent + "    {" );
                        sb.AppendLine( indent + "        " + setterFunctionName + "(\"" + Key + "\", value.ManagementObject );" );
                        sb.AppendLine( indent + "    }" );
                    }
                    sb.AppendLine( indent + "}" );
                }

                // The generated text, attributes included, is wrapped as a snippet member.
                var codeTypeMemberSnippet = new System.CodeDom.CodeSnippetTypeMember( sb.ToString() );

                // The snippet is appended to the owning class's declaration in the order
                // properties are generated.
                System.CodeDom.CodeTypeDeclaration codeTypeDeclaration = Class.CodeTypeDeclaration;
                codeTypeDeclaration.Members.Add( codeTypeMemberSnippet );
            }
            else
            {
                // The enum path applies only when GeneratePropertyEnums has already created an
                // enumeration for this property.
                if( Enumeration != null )
                {
                    string getterFunctionName = GetGetterFunctionName();
                    string setterFunctionName = GetSetterFunctionName();

                    string indent = "        ";
                    StringBuilder sb = new StringBuilder();
                    AppendCustomAttributes( sb, indent );
                    // The enum's generated name, taken from the enumeration element.
                    string enumName = Enumeration.Name;
                    // C# keyword name of the underlying CIM type, used as the cast target in the
                    // setter. For example, UInt16 gives "(ushort)value".
                    string propertyBaseTypeName = GetPropertyBaseTypeName();


                    // An array is read as raw values and each element is cast to the enum into a
                    // new List. As with object arrays, no setter is written.
                    if( PropertyData.IsArray )
                    {
                        sb.AppendLine(indent + "public List<" + enumName + "> " + Name);
                        sb.AppendLine(indent + "{");
                        if (PropertyData.Read)
                        {
                            sb.AppendLine(indent + "    get");
                            sb.AppendLine(indent + "    {");
                            sb.AppendLine(indent + "        List<" + enumName + "> result = new List<" + enumName + ">();");
                            sb.AppendLine(indent + "        var values = " + getterFunctionName + "(\"" + Key + "\");");
                            sb.AppendLine(indent + "        foreach(var value in values )");
                            sb.AppendLine(indent + "        {");
                            sb.AppendLine(indent + "            result.Add((" + enumName + ")value);");
                            sb.AppendLine(indent + "        }");
                            sb.AppendLine(indent + "        return result;");
                            sb.AppendLine(indent + "    }");
                        }
                        sb.AppendLine(indent + "}");
                    }
                    else
                    {                        
                        // A nullable scalar becomes an enum? property whose getter returns null
                        // when the helper returns null, and otherwise casts the underlying value.
                        if( PropertyData.IsNullable )
                        {
                            sb.AppendLine(indent + "public " + enumName + "? " + Name);
                        }
                        else
                        {
                            sb.AppendLine(indent + "public " + enumName + " " + Name);
                        }
                        sb.AppendLine(indent + "{");                        
                        if( PropertyData.Read )
                        {
                            sb.AppendLine(indent + "    get" );
                            sb.AppendLine(indent + "    {" );
                            // The getter name here already reflects nullability, so in the
                            // nullable case the generated code can test value against null and use
                            // value.Value.
                            sb.AppendLine(indent + "        var value = " + getterFunctionName + "(\"" + Key + "\");" );
                            if( PropertyData.IsNullable )
                            {
                                sb.AppendLine( indent + "        if(value != null)" );
                                sb.AppendLine( indent + "        {" );
                                sb.AppendLine(indent + "            return (" + enumName + ")value.Value;");
                                sb.AppendLine( indent + "        }" );
                                sb.AppendLine( indent + "        return null;" );
                            }
                            else
                            {
                                sb.AppendLine( indent + "        return (" + enumName + ")value;" );
                            }
                            
                            sb.AppendLine( indent + "    }" );
                        }
                        if( PropertyData.Write )
                        {
                            sb.AppendLine(indent + "    set");
                            sb.AppendLine(indent + "    {");
                            // A null assignment calls the setter with null cast to the nullable
                            // base type, for example (ushort?)null. This gives the null argument a
                            // type rather than leaving it untyped.
                            if( PropertyData.IsNullable )
                            {
                                sb.AppendLine(indent + "        if( value.HasValue )");
                                sb.AppendLine(indent + "        {");
                                sb.AppendLine(indent + "            " + setterFunctionName + "(\"" + Key + "\", (" + propertyBaseTypeName + ")value.Value);");
                                sb.AppendLine(indent + "        }");
                                sb.AppendLine(indent + "        else");
                                sb.AppendLine(indent + "        {");
                                sb.AppendLine(indent + "            " + setterFunctionName + "(\"" + Key + "\", (" + propertyBaseTypeName + "?)null );");
                                sb.AppendLine(indent + "        }");
                            }
                            else
                            {
                                // A non-nullable assignment casts the enum back to its base type
                                // before calling the setter.
                                sb.AppendLine(indent + "        " + setterFunctionName + "(\"" + Key + "\", (" + propertyBaseTypeName + ")value);");
                            }
                            
                            sb.AppendLine(indent + "    }");
                        }
                        sb.AppendLine(indent + "}");
                    }

                    var codeTypeMemberSnippet = new System.CodeDom.CodeSnippetTypeMember(sb.ToString());

                    System.CodeDom.CodeTypeDeclaration codeTypeDeclaration = Class.CodeTypeDeclaration;
                    codeTypeDeclaration.Members.Add(codeTypeMemberSnippet);
                }
                else
                {
                    // Plain case: the property is built as a CodeDom member, so CodeDom writes the
                    // attributes itself and no text is assembled.
                    var property = new System.CodeDom.CodeMemberProperty();

                    // The CIM qualifiers are kept as ordinary source comments above the generated
                    // property, such as // [Key] or // [Values:...]. They are added only when
                    // present or non-blank.
                    if( PropertyData.IsKey )
                    {
                        property.Comments.Add( new System.CodeDom.CodeCommentStatement( "[Key]") );
                    }

                    var propertyClassName = PropertyData.PropertyClassName;
                    if( !string.IsNullOrWhiteSpace( propertyClassName ))
                    {
                        property.Comments.Add( new System.CodeDom.CodeCommentStatement("[Class:" + propertyClassName + "]"));
                    }

                    var values = PropertyData.Values;
                    if( !string.IsNullOrWhiteSpace( values ) )
                    {
                        property.Comments.Add(new System.CodeDom.CodeCommentStatement("[Values:" + values + "]"));
                    }

                    var valueMap = PropertyData.ValueMap;
                    if ( !string.IsNullOrWhiteSpace( valueMap ) )
                    {
                        property.Comments.Add(new System.CodeDom.CodeCommentStatement("[ValueMap:" + valueMap + "]"));
                    }

                    
                    var bitValues = PropertyData.BitValues;
                    if ( !string.IsNullOrWhiteSpace(bitValues) )
                    {
                        property.Comments.Add(new System.CodeDom.CodeCommentStatement("[BitValues:" + bitValues + "]"));
                    }

                    var bitMap = PropertyData.BitMap;
                    if ( !string.IsNullOrWhiteSpace( bitMap ) )
                    {
                        property.Comments.Add(new System.CodeDom.CodeCommentStatement("[BitMap:" + bitMap + "]"));
                    }                    


                    // The generated member name is the element's Name, which may differ from Key.
                    // Key is what the accessors pass to the helpers.
                    property.Name = this.Name;

                    // The .NET type comes from GetPropertyType. For example, a nullable SInt32
                    // gives Int32? and a String array gives String[].
                    property.Type = new System.CodeDom.CodeTypeReference( GetPropertyType() );

                    // Final together with Public produces a public, non-virtual property.
                    property.Attributes = System.CodeDom.MemberAttributes.Final | System.CodeDom.MemberAttributes.Public;
                    if( PropertyData.Read )
                    {
                        // The getter is generated as return this.<getter>("<Key>"), for example
                        // return this.GetInt32("Size").
                        property.GetStatements.Add( new System.CodeDom.CodeMethodReturnStatement( new System.CodeDom.CodeMethodInvokeExpression( new System.CodeDom.CodeMethodReferenceExpression( new System.CodeDom.CodeThisReferenceExpression(), GetGetterFunctionName() ), new System.CodeDom.CodeExpression[] { new System.CodeDom.CodePrimitiveExpression( Key ) } ) ) );
                    }
                    if( PropertyData.Write )
                    {
                        // The setter is generated as this.<setter>("<Key>", value), using Write or
                        // WriteNullable.
                        property.SetStatements.Add( new System.CodeDom.CodeMethodInvokeExpression( new System.CodeDom.CodeMethodReferenceExpression( new System.CodeDom.CodeThisReferenceExpression(), GetSetterFunctionName() ), new System.CodeDom.CodeExpression[] { new System.CodeDom.CodePrimitiveExpression( Key ), new System.CodeDom.CodeVariableReferenceExpression( "value" ) } ) );
                    }

                    // The attributes are attached directly to the CodeDom member here. Snippets,
                    // by contrast, get them through AppendCustomAttributes.
                    AddCustomAttributes( property );

                    // The property is appended to the owning class's type declaration.
                    System.CodeDom.CodeTypeDeclaration codeTypeDeclaration = Class.CodeTypeDeclaration;

                    codeTypeDeclaration.Members.Add( property );
                }



            }
        }

        /// <summary>
        /// Maps the CIM type plus the array, nullable and interval flags to the name of the helper
        /// that reads the value. A type none of the cases lists leaves the result null. For
        /// example, a non-array nullable DateTime with IsInterval gives GetNullableTimeSpan.
        /// </summary>
        private string GetGetterFunctionName()
        {
            string result = null;

            if( PropertyData.IsArray )
            {
                switch( PropertyData.Type )
                {
                    case Types.CimType.SInt16: result = "GetInt16s"; break;
                    case Types.CimType.SInt32: result = "GetInt32s"; break;
                    case Types.CimType.Real32: result = "GetFloats"; break;
                    case Types.CimType.Real64: result = "GetDoubles"; break;
                    case Types.CimType.String: result = "GetStrings"; break;
                    case Types.CimType.Boolean: result = "GetBooleans"; break;
                    case Types.CimType.Object: result = "GetObjects"; break;
                    case Types.CimType.SInt8: result = "GetSBytes"; break;
                    case Types.CimType.UInt8: result = "GetBytes"; break;
                    case Types.CimType.UInt16: result = "GetUInt16s"; break;
                    case Types.CimType.UInt32: result = "GetUInt32s"; break;
                    case Types.CimType.SInt64: result = "GetInt64s"; break;
                    case Types.CimType.UInt64: result = "GetUInt64s"; break;
                    // DateTime is the only type split by IsInterval: intervals read as TimeSpans,
                    // other values as DateTimes.
                    case Types.CimType.DateTime: 
                        {
                            if( PropertyData.IsInterval )
                            {
                                result = "GetTimeSpans";
                            }
                            else
                            {
                                result = "GetDateTimes";
                            }
                        } break;
                    case Types.CimType.Reference: result = "GetReferences"; break;
                    case Types.CimType.Char16: result = "GetChars"; break;
                }
            }
            else
            {
                if( PropertyData.IsNullable )
                {
                    switch( PropertyData.Type )
                    {
                        case Types.CimType.SInt16: result = "GetNullableInt16"; break;
                        case Types.CimType.SInt32: result = "GetNullableInt32"; break;
                        case Types.CimType.Real32: result = "GetNullableFloat"; break;
                        case Types.CimType.Real64: result = "GetNullableDouble"; break;
                        // String, Object and Reference are already reference types, so their
                        // nullable getters share the names of the non-nullable ones.
                        case Types.CimType.String: result = "GetString"; break;
                        case Types.CimType.Boolean: result = "GetNullableBoolean"; break;
                        case Types.CimType.Object: result = "GetObject"; break;
                        case Types.CimType.SInt8: result = "GetNullableSByte"; break;
                        case Types.CimType.UInt8: result = "GetNullableByte"; break;
                        case Types.CimType.UInt16: result = "GetNullableUInt16"; break;
                        case Types.CimType.UInt32: result = "GetNullableUInt32"; break;
                        case Types.CimType.SInt64: result = "GetNullableInt64"; break;
                        case Types.CimType.UInt64: result = "GetNullableUInt64"; break;
                        case Types.CimType.DateTime:
                            {
                                if (PropertyData.IsInterval)
                                {
                                    result = "GetNullableTimeSpan";
                                }
                                else
                                {
                                    result = "GetNullableDateTime";
                                } 
                            }
                            break;
                        case Types.CimType.Reference: result = "GetReference"; break;
                        case Types.CimType.Char16: result = "GetNullableChar"; break;
                    }
                }
                else
                {
                    switch( PropertyData.Type )
                    {
                        case Types.CimType.SInt16: result = "GetInt16"; break;
                        case Types.CimType.SInt32: result = "GetInt32"; break;
                        case Types.CimType.Real32: result = "GetFloat"; break;
                        case Types.CimType.Real64: result = "GetDouble"; break;
                        case Types.CimType.String: result = "GetString"; break;
                        case Types.CimType.Boolean: result = "GetBoolean"; break;
                        case Types.CimType.Object: result = "GetObject"; break;
                        case Types.CimType.SInt8: result = "GetSByte"; break;
                        case Types.CimType.UInt8: result = "GetByte"; break;
                        case Types.CimType.UInt16: result = "GetUInt16"; break;
                        case Types.CimType.UInt32: result = "GetUInt32"; break;
                        case Types.CimType.SInt64: result = "GetInt64"; break;
                        case Types.CimType.UInt64: result = "GetUInt64"; break;
                        case Types.CimType.DateTime:
                            {
                                if (PropertyData.IsInterval)
                                {
                                    result = "GetTimeSpan";
                                }
                                else
                                {
                                    result = "GetDateTime";
                                } 
                            }
                            break;
                        case Types.CimType.Reference: result = "GetReference"; break;
                        case Types.CimType.Char16: result = "GetChar"; break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns "Write" unless the property is nullable and of a value type, in which case it
        /// returns "WriteNullable". For example, a nullable UInt32 gives WriteNullable, while a
        /// nullable String still gives Write.
        /// </summary>
        private string GetSetterFunctionName()
        {
            string result = "Write";

            if( PropertyData.IsNullable )
            {
                if( PropertyData.Type != Types.CimType.String &&
                    PropertyData.Type != Types.CimType.Object &&
                    PropertyData.Type != Types.CimType.Reference )
                {
                    result = "WriteNullable";
                }
            }

            return result;
        }

        /// <summary>
        /// Gives the System.Type for the CodeDom property, following the same array, nullable and
        /// interval split as the getter names. None maps to void in each branch. Object and
        /// Reference both map to ManagementObject, and nullable String stays String.
        /// </summary>
        private Type GetPropertyType()
        {
            Type result = null;

            if( PropertyData.IsArray )
            {
                switch( PropertyData.Type )
                {
                    case Types.CimType.None: 
                        result = typeof( void ); 
                        break;
                    case Types.CimType.SInt16: result = typeof( Int16[] ); break;
                    case Types.CimType.SInt32: result = typeof( Int32[] ); break;
                    case Types.CimType.Real32: result = typeof( Single[] ); break;
                    case Types.CimType.Real64: result = typeof( Double[] ); break;
                    case Types.CimType.String: result = typeof( String[] ); break;
                    case Types.CimType.Boolean: result = typeof( Boolean[] ); break;
                    case Types.CimType.Object: result = typeof( System.Management.ManagementObject[] ); break;
                    case Types.CimType.SInt8: result = typeof( SByte[] ); break;
                    case Types.CimType.UInt8: result = typeof( Byte[] ); break;
                    case Types.CimType.UInt16: result = typeof( UInt16[] ); break;
                    case Types.CimType.UInt32: result = typeof( UInt32[] ); break;
                    case Types.CimType.SInt64: result = typeof( Int64[] ); break;
                    case Types.CimType.UInt64: result = typeof( UInt64[] ); break;
                    case Types.CimType.DateTime:
                        {
                            if( PropertyData.IsInterval )
                            {
                                result = typeof( TimeSpan[] );
                            }
                            else
                            {
                                result = typeof( DateTime[] );
                            }
                        }
                        break;
                    case Types.CimType.Reference: result = typeof( System.Management.ManagementObject[] ); break;
                    case Types.CimType.Char16: result = typeof( Char[] ); break;
                }
            }
            else if( propertyData.IsNullable )
            {
                switch( PropertyData.Type )
                {
                    case Types.CimType.None: 
                        result = typeof( void ); 
                        break;
                    case Types.CimType.SInt16: result = typeof( Int16? ); break;
                    case Types.CimType.SInt32: result = typeof( Int32? ); break;
                    case Types.CimType.Real32: result = typeof( Single? ); break;
                    case Types.CimType.Real64: result = typeof( Double? ); break;
                    case Types.CimType.String: result = typeof( String ); break;
                    case Types.CimType.Boolean: result = typeof( Boolean? ); break;
                    case Types.CimType.Object: result = typeof( System.Management.ManagementObject ); break;
                    case Types.CimType.SInt8: result = typeof( SByte? ); break;
                    case Types.CimType.UInt8: result = typeof( Byte? ); break;
                    case Types.CimType.UInt16: result = typeof( UInt16? ); break;
                    case Types.CimType.UInt32: result = typeof( UInt32? ); break;
                    case Types.CimType.SInt64: result = typeof( Int64? ); break;
                    case Types.CimType.UInt64: result = typeof( UInt64? ); break;
                    case Types.CimType.DateTime:
                        {
                            if( PropertyData.IsInterval )
                            {
                                result = typeof( TimeSpan? );
                            }
                            else
                            {
                                result = typeof( DateTime? );
                            }
                        }
                        break;
                    case Types.CimType.Reference: result = typeof( System.Management.ManagementObject ); break;
                    case Types.CimType.Char16: result = typeof( Char? ); break;

                }
            }
            else
            {
                switch( PropertyData.Type )
                {
                    case Types.CimType.None: 
                        result = typeof( void ); 
                        break;
                    case Types.CimType.SInt16: result = typeof( Int16 ); break;
                    case Types.CimType.SInt32: result = typeof( Int32 ); break;
                    case Types.CimType.Real32: result = typeof( Single ); break;
                    case Types.CimType.Real64: result = typeof( Double ); break;
                    case Types.CimType.String: result = typeof( String ); break;
                    case Types.CimType.Boolean: result = typeof( Boolean ); break;
                    case Types.CimType.Object: result = typeof( System.Management.ManagementObject ); break;
                    case Types.CimType.SInt8: result = typeof( SByte ); break;
                    case Types.CimType.UInt8: result = typeof( Byte ); break;
                    case Types.CimType.UInt16: result = typeof( UInt16 ); break;
                    case Types.CimType.UInt32: result = typeof( UInt32 ); break;
                    case Types.CimType.SInt64: result = typeof( Int64 ); break;
                    case Types.CimType.UInt64: result = typeof( UInt64 ); break;
                    case Types.CimType.DateTime:
                        {
                            if( PropertyData.IsInterval )
                            {
                                result = typeof( TimeSpan );
                            }
                            else
                            {
                                result = typeof( DateTime );
                            }
                        }
                        break;
                    case Types.CimType.Reference: result = typeof( System.Management.ManagementObject ); break;
                    case Types.CimType.Char16: result = typeof( Char ); break;
                }
            }
            

            return result;
        }

        /// <summary>
        /// Returns the C# keyword or type name for the scalar CIM type, ignoring the array and
        /// nullable flags. A type with no case returns the empty string. Only the enum setter
        /// snippet uses it.
        /// </summary>
        private string GetPropertyBaseTypeName()
        {
            string result = String.Empty;

            switch( PropertyData.Type )
            {
                case Types.CimType.None: 
                    result = "void";
                    break;
                case Types.CimType.SInt16: result = "short"; break;
                case Types.CimType.SInt32: result = "int"; break;
                case Types.CimType.Real32: result = "float"; break;
                case Types.CimType.Real64: result = "double"; break;
                case Types.CimType.String: result = "string"; break;
                case Types.CimType.Boolean: result = "bool"; break;
                case Types.CimType.Object: result = "System.Management.ManagementObject"; break;
                case Types.CimType.SInt8: result = "sbyte"; break;
                case Types.CimType.UInt8: result = "byte"; break;
                case Types.CimType.UInt16: result = "ushort"; break;
                case Types.CimType.UInt32: result = "uint"; break;
                case Types.CimType.SInt64: result = "long"; break;
                case Types.CimType.UInt64: result = "ulong"; break;
                case Types.CimType.DateTime:
                    {
                        if( PropertyData.IsInterval )
                        {
                            result = "TimeSpan";
                        }
                        else
                        {
                            result = "DateTime";
                        }
                    }
                    break;
                case Types.CimType.Reference: result = "System.Management.ManagementObject"; break;
                case Types.CimType.Char16: result = "char"; break;
            }

            return result;
        }

        /// <summary>
        /// Builds a C# type name string from the base name by adding [] for arrays, or ? for
        /// nullable value types. For example, a nullable UInt8 gives "byte?", a nullable Reference
        /// gives "System.Management.ManagementObject", and None gives "void".
        /// </summary>
        private string GetPropertyTypeName()
        {
            if( PropertyData.Type == Types.CimType.None )
            {
                return "void";
            }
            string propertyBaseTypeName = GetPropertyBaseTypeName();
            string result = null;

            if( PropertyData.IsArray )
            {
                result = propertyBaseTypeName + "[]";
            }
            else if( propertyData.IsNullable )
            {
                if( PropertyData.Type == Types.CimType.String ||
                    PropertyData.Type == Types.CimType.Object ||
                    PropertyData.Type == Types.CimType.Reference )
                {
                    result = propertyBaseTypeName;
                }
                else
                {
                    result = propertyBaseTypeName + "?";
                }
            }
            else
            {
                result = propertyBaseTypeName;
            }


            return result;
        }

        /// <summary>
        /// Falls back to Key when no display name is given and the key differs from the member
        /// name. For example, key "Caption" with member name "Caption1" shows "Caption". When Key
        /// equals Name, the blank display name is returned as it is.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if( string.IsNullOrWhiteSpace( PropertyData.DisplayName ) && Key != Name )
                {
                    return Key;
                }
                return PropertyData.DisplayName;
            }
        }

        /// <summary>
        /// Passed straight through from the property data. AddCustomAttributes skips it when it is
        /// blank.
        /// </summary>
        public string Description
        {
            get
            {
                return PropertyData.Description;
            }
        }

        /// <summary>
        /// Creates at most one enumeration, registered in the serialization namespace. The value
        /// lists take precedence; the bit lists are tried only when the value lists are empty or
        /// their lengths do not match.
        /// </summary>
        public void GeneratePropertyEnums()
        {
            List<string> valuesList = propertyData.GetValues();
            List<string> valueMapList = propertyData.GetValueMap();
            List<string> bitValuesList = propertyData.GetBitValues();
            List<string> bitMapList = propertyData.GetBitMap();

            // Values are used only when there is no map or the map has the same length. For
            // example, 3 values with a 2-entry map skip to the bit check.
            if( valuesList.Count > 0 && ( valueMapList.Count == 0 || valueMapList.Count == valuesList.Count ) )
            {
                enumeration = new PropertyEnumeration( Class.Namespace.SerializationNamespace, false );

                // Without a map, the values are numbered by position. For example,
                // {"Unknown","Other"} becomes 0 and 1.
                if( valueMapList.Count == 0 )
                {
                    for( int i = 0; i < valuesList.Count; i++ )
                    {
                        enumeration.Add( valuesList[i], i );
                    }
                }
                else
                {
                    // With a map, entry i gives the numeric value of name i. For example, values
                    // {"A","B"} with map {"1","5"} become A=1 and B=5.
                    for( int i = 0; i < valuesList.Count; i++ )
                    {
                        long value;
                        // A map entry that is not an integer is skipped, and the loop goes on.
                        // For example, map {"0","x","2"} keeps the first and the third value.
                        if( long.TryParse( valueMapList[i], out value ) == false )
                        {
                            continue;
                        }
                        enumeration.Add( valuesList[i], value );
                    }
                }

                // The key joins the class key, the property key and a "Values" suffix. The
                // displayed name is whatever AddName returns for that key.
                string enumKey = Class.Key + Key + "Values";
                string enumName = Class.Namespace.SerializationNamespace.AddName( enumKey );

                enumeration.Key = enumKey;
                enumeration.Name = enumName;

                // The enumeration is registered under its key in the serialization namespace's
                // element table.
                Class.Namespace.SerializationNamespace.Elements.Add( enumKey, enumeration );

            }
            else if( bitValuesList.Count > 0 && ( bitMapList.Count == 0 || bitMapList.Count == bitValuesList.Count ) )
            {
                // The second argument is true only in this bit-flag branch and false in the value
                // branch above.
                enumeration = new PropertyEnumeration( Class.Namespace.SerializationNamespace,  true );

                // Without a bit map, the flags are the position's power of two. For example,
                // {"A","B","C"} becomes 1, 2 and 4.
                if( bitMapList.Count == 0 )
                {

                    for( int i = 0; i < bitValuesList.Count; i++ )
                    {
                        int value = 1 << i;
                        enumeration.Add( bitValuesList[i], value );
                    }
                }
                else
                {
                    for( int i = 0; i < bitValuesList.Count; i++ )
                    {
                        int value;
                        // A bit map entry that does not parse as an int is skipped, and the
                        // remaining names keep their own positions.
                        if( int.TryParse( bitMapList[i], out value ) == false )
                        {
                            continue;
                        }
                        // A bit map entry is a bit position, not a value. For example, map
                        // {"0","3"} gives flags 1 and 8.
                        value = 1 << value;
                        enumeration.Add( bitValuesList[i], value );
                    }
                }

                // Same key scheme as the value enumeration, but with a "Flags" suffix.
                string enumKey = Class.Key + Key + "Flags";
                string enumName = Class.Namespace.SerializationNamespace.AddName( enumKey );

                enumeration.Key = enumKey;
                enumeration.Name = enumName;

                Class.Namespace.SerializationNamespace.Elements.Add( enumKey, enumeration );
            }

        }


        /// <summary>
        /// Null until GeneratePropertyEnums has created an enumeration.
        /// GenerateManagementProperties reads it to choose the enum snippet branch.
        /// </summary>
        public PropertyEnumeration Enumeration
        {
            get { return enumeration; }
        }


        
    }
}
