// Stand-in for the framework's Microsoft.JScript, which Mono does not have and no registry serves.
// Its code provider writes JScript .NET source for what this program's code generator builds:
// package and imports, classes and enums with base type and custom attributes, constructors that
// pass their arguments to the base constructor, properties with get and set statements, fields
// with initial values, comments and snippet members. Anything else fails with
// NotSupportedException; it compiles nothing.
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.JScript
{
    public class JScriptCodeProvider : CodeDomProvider
    {
        public override string FileExtension { get { return "js"; } }

        [Obsolete]
        public override ICodeGenerator CreateGenerator()
        {
            return new JScriptCodeGenerator();
        }

        [Obsolete]
        public override ICodeCompiler CreateCompiler()
        {
            // The framework's JScriptCodeProvider returns a working JScript .NET compiler here;
            // this stub throws for any compile request.
            throw new NotSupportedException( "The JScript stand-in compiles nothing." );
        }
    }

    internal class JScriptCodeGenerator : ICodeGenerator
    {
        static readonly HashSet<string> keywords = new HashSet<string>( new[]
        {
            "abstract", "boolean", "break", "byte", "case", "catch", "char", "class", "const", "continue", "debugger",
            "decimal", "default", "delete", "do", "double", "else", "enum", "export", "extends", "false", "final",
            "finally", "float", "for", "function", "get", "if", "implements", "import", "in", "instanceof", "int",
            "interface", "internal", "long", "new", "null", "package", "private", "protected", "public", "return",
            "sbyte", "set", "short", "static", "super", "switch", "this", "throw", "true", "try", "typeof", "uint",
            "ulong", "ushort", "var", "void", "while", "with",
        } );

        static readonly Dictionary<string, string> types = new Dictionary<string, string>
        {
            { "System.String", "String" }, { "System.Boolean", "boolean" }, { "System.Object", "Object" },
            { "System.Void", "void" }, { "System.Char", "char" }, { "System.Byte", "byte" }, { "System.SByte", "sbyte" },
            { "System.Int16", "short" }, { "System.UInt16", "ushort" }, { "System.Int32", "int" }, { "System.UInt32", "uint" },
            { "System.Int64", "long" }, { "System.UInt64", "ulong" }, { "System.Single", "float" }, { "System.Double", "double" },
        };

        TextWriter writer;
        string indent;

        public string CreateValidIdentifier( string value )
        {
            return keywords.Contains( value ) ? "_" + value : value;
        }

        public string CreateEscapedIdentifier( string value )
        {
            return CreateValidIdentifier( value );
        }

        public bool IsValidIdentifier( string value )
        {
            return !keywords.Contains( value ) && CodeGenerator.IsValidLanguageIndependentIdentifier( value );
        }

        public void ValidateIdentifier( string value )
        {
            if ( !IsValidIdentifier( value ) )
                throw new ArgumentException( value + " is not a valid identifier." );
        }

        public string GetTypeOutput( CodeTypeReference type )
        {
            return TypeName( type );
        }

        static string TypeName( CodeTypeReference type )
        {
            if ( type.ArrayElementType != null )
                return TypeName( type.ArrayElementType ) + "[" + new string( ',', type.ArrayRank - 1 ) + "]";
            string name = type.BaseType;
            int arity = name.IndexOf( '`' );
            if ( arity >= 0 )
                name = name.Substring( 0, arity );
            string keyword;
            if ( types.TryGetValue( name, out keyword ) )
                return keyword;
            if ( type.TypeArguments.Count > 0 )
                name += "<" + string.Join( ", ", type.TypeArguments.Cast<CodeTypeReference>().Select( TypeName ) ) + ">";
            return name;
        }

        public bool Supports( GeneratorSupport supports )
        {
            // Returns false for every feature, whereas the framework's JScript generator reports
            // true for the features JScript .NET supports.
            return false;
        }

        public void GenerateCodeFromNamespace( CodeNamespace e, TextWriter w, CodeGeneratorOptions o )
        {
            // The options argument is ignored: indentation is always four spaces and no blank
            // lines are added between members, unlike the framework's generator, which takes its
            // indent string and member spacing from CodeGeneratorOptions.
            writer = w;
            indent = "";
            foreach ( CodeNamespaceImport import in e.Imports )
                Line( "import " + import.Namespace + ";" );
            Line( "" );
            Line( "package " + e.Name );
            Open();
            foreach ( CodeTypeDeclaration type in e.Types )
                Type( type );
            Close( "" );
        }

        public void GenerateCodeFromCompileUnit( CodeCompileUnit e, TextWriter w, CodeGeneratorOptions o )
        {
            // The framework's generator writes compile units, and lone expressions, statements and
            // types, as JScript; here each of these four entry points throws
            // NotSupportedException.
            throw new NotSupportedException( "compile units" );
        }

        public void GenerateCodeFromExpression( CodeExpression e, TextWriter w, CodeGeneratorOptions o )
        {
            throw new NotSupportedException( "expressions outside a member" );
        }

        public void GenerateCodeFromStatement( CodeStatement e, TextWriter w, CodeGeneratorOptions o )
        {
            throw new NotSupportedException( "statements outside a member" );
        }

        public void GenerateCodeFromType( CodeTypeDeclaration e, TextWriter w, CodeGeneratorOptions o )
        {
            throw new NotSupportedException( "types outside a namespace" );
        }

        void Line( string text )
        {
            writer.WriteLine( text.Length == 0 ? "" : indent + text );
        }

        void Open()
        {
            Line( "{" );
            indent += "    ";
        }

        void Close( string end )
        {
            indent = indent.Substring( 4 );
            Line( "}" + end );
        }

        // Custom attributes, written before the declaration's modifiers without brackets.
        static string Attributes( CodeAttributeDeclarationCollection attributes )
        {
            return string.Concat( attributes.Cast<CodeAttributeDeclaration>().Select( a =>
                a.Name + "(" + string.Join( ", ", a.Arguments.Cast<CodeAttributeArgument>()
                    .Select( arg => ( string.IsNullOrEmpty( arg.Name ) ? "" : arg.Name + "=" ) + Expression( arg.Value ) ) ) + ") " ) );
        }

        static string Modifiers( MemberAttributes attributes )
        {
            switch ( attributes & MemberAttributes.AccessMask )
            {
                case MemberAttributes.Private: return "private ";
                case MemberAttributes.Family: return "protected ";
                case MemberAttributes.Assembly: return "internal ";
                default: return "public ";
            }
        }

        void Comments( CodeTypeMember member )
        {
            foreach ( CodeCommentStatement comment in member.Comments )
                Line( "// " + comment.Comment.Text );
        }

        void Type( CodeTypeDeclaration type )
        {
            Comments( type );
            string bases = string.Join( ", ", type.BaseTypes.Cast<CodeTypeReference>().Select( TypeName ) );
            // Every class or enum is declared public whatever its TypeAttributes, where the
            // framework's generator writes the access the declaration gives.
            Line( Attributes( type.CustomAttributes ) + "public " + ( type.IsEnum ? "enum " : "class " ) + type.Name
                + ( type.IsEnum || bases.Length == 0 ? "" : " extends " + bases ) );
            Open();
            var members = type.Members.Cast<CodeTypeMember>().ToList();
            // Methods, events and nested types end in NotSupportedException here; the framework's
            // generator writes them.
            foreach ( CodeTypeMember member in members )
            {
                Comments( member );
                if ( type.IsEnum && member is CodeMemberField )
                {
                    var field = (CodeMemberField)member;
                    Line( field.Name + ( field.InitExpression != null ? " = " + Expression( field.InitExpression ) : "" )
                        + ( member == members[members.Count - 1] ? "" : "," ) );
                }
                else if ( member is CodeSnippetTypeMember )
                    writer.Write( ( (CodeSnippetTypeMember)member ).Text );
                else if ( member is CodeConstructor )
                    Constructor( type, (CodeConstructor)member );
                else if ( member is CodeMemberProperty )
                    Property( (CodeMemberProperty)member );
                else if ( member is CodeMemberField )
                {
                    var field = (CodeMemberField)member;
                    Line( Attributes( field.CustomAttributes ) + Modifiers( field.Attributes ) + "var " + field.Name + " : " + TypeName( field.Type )
                        + ( field.InitExpression != null ? " = " + Expression( field.InitExpression ) : "" ) + ";" );
                }
                else
                    throw new NotSupportedException( member.GetType().Name );
            }
            Close( "" );
        }

        static string Parameters( CodeParameterDeclarationExpressionCollection parameters )
        {
            return string.Join( ", ", parameters.Cast<CodeParameterDeclarationExpression>().Select( p => p.Name + " : " + TypeName( p.Type ) ) );
        }

        void Constructor( CodeTypeDeclaration type, CodeConstructor constructor )
        {
            Line( Attributes( constructor.CustomAttributes ) + Modifiers( constructor.Attributes ) + "function " + type.Name + "(" + Parameters( constructor.Parameters ) + ")" );
            Open();
            if ( constructor.BaseConstructorArgs.Count > 0 )
                Line( "super(" + string.Join( ", ", constructor.BaseConstructorArgs.Cast<CodeExpression>().Select( Expression ) ) + ");" );
            Statements( constructor.Statements );
            Close( "" );
        }

        void Property( CodeMemberProperty property )
        {
            string head = Attributes( property.CustomAttributes ) + Modifiers( property.Attributes ) + "function ";
            string type = TypeName( property.Type );
            if ( property.GetStatements.Count > 0 )
            {
                Line( head + "get " + property.Name + "() : " + type );
                Open();
                Statements( property.GetStatements );
                Close( "" );
            }
            if ( property.SetStatements.Count > 0 )
            {
                Line( head + "set " + property.Name + "(value : " + type + ")" );
                Open();
                Statements( property.SetStatements );
                Close( "" );
            }
        }

        /// <summary>
        /// Only return, expression and assignment statements are written; the framework's generator
        /// also handles declarations, conditions, loops and the other CodeDom statements.
        /// </summary>
        void Statements( CodeStatementCollection statements )
        {
            foreach ( CodeStatement statement in statements )
            {
                if ( statement is CodeMethodReturnStatement )
                    Line( "return " + Expression( ( (CodeMethodReturnStatement)statement ).Expression ) + ";" );
                else if ( statement is CodeExpressionStatement )
                    Line( Expression( ( (CodeExpressionStatement)statement ).Expression ) + ";" );
                else if ( statement is CodeAssignStatement )
                    Line( Expression( ( (CodeAssignStatement)statement ).Left ) + " = " + Expression( ( (CodeAssignStatement)statement ).Right ) + ";" );
                else
                    throw new NotSupportedException( statement.GetType().Name );
            }
        }

        static string Expression( CodeExpression e )
        {
            if ( e is CodePrimitiveExpression )
            {
                object value = ( (CodePrimitiveExpression)e ).Value;
                if ( value == null )
                    return "null";
                if ( value is string )
                    return "\"" + ( (string)value ).Replace( "\\", "\\\\" ).Replace( "\"", "\\\"" ).Replace( "\n", "\\n" ).Replace( "\r", "\\r" ) + "\"";
                if ( value is bool )
                    return (bool)value ? "true" : "false";
                return Convert.ToString( value, System.Globalization.CultureInfo.InvariantCulture );
            }
            if ( e is CodeThisReferenceExpression )
                return "this";
            if ( e is CodeArgumentReferenceExpression )
                return ( (CodeArgumentReferenceExpression)e ).ParameterName;
            if ( e is CodeVariableReferenceExpression )
                return ( (CodeVariableReferenceExpression)e ).VariableName;
            if ( e is CodeTypeOfExpression )
                return TypeName( ( (CodeTypeOfExpression)e ).Type );
            if ( e is CodeMethodInvokeExpression )
            {
                var invoke = (CodeMethodInvokeExpression)e;
                return Expression( invoke.Method.TargetObject ) + "." + invoke.Method.MethodName
                    + "(" + string.Join( ", ", invoke.Parameters.Cast<CodeExpression>().Select( Expression ) ) + ")";
            }
            // Expressions beyond literals, this, argument and variable references, typeof and
            // method calls throw here, while the framework's generator also writes the others,
            // such as field and property references.
            throw new NotSupportedException( e.GetType().Name );
        }
    }
}
