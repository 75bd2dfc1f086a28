/*
 * Walks through the library's main calls from the command line: it opens a WMI scope (the first
 * argument, or the local ROOT\CIMV2) and prints its child namespaces and its classes with their
 * base classes. When a WQL query is given as the second argument, it prints each row's relative
 * path and property values. It then generates management and serialization source for the scope
 * and writes both to the console as C#. Listing lines start with //, so they read as comments
 * ahead of the generated code.
 */
using System;
using System.CodeDom.Compiler;
using Cybelio.CIMTool.CodeGenerator;
using Cybelio.CIMTool.Types;

namespace Cybelio.CIMTool.Example
{
    /// <summary>
    /// Reaches the tool's jobs from the command line, through the same calls as the WPF window:
    /// a scope's namespaces and classes, a query's rows, and the generated code of the scope.
    /// Usage: Cybelio.CIMTool.Example.exe [scope path] [WQL query]
    /// </summary>
    class Program
    {
        static void Main( string[] args )
        {
            var scope = new ManagementScopeWrapper( args.Length > 0 ? args[0] : @"\\.\ROOT\CIMV2" );
            Console.WriteLine( "// Namespaces of " + scope.Path.Path );
            foreach ( ManagementScopeWrapper ns in scope.Namespaces )
                Console.WriteLine( "//   " + ns.Path.Path );
            Console.WriteLine( "// Classes" );
            foreach ( ManagementClassWrapper cl in scope.Classes )
                Console.WriteLine( "//   " + cl.Name + ( cl.BaseClassName != null ? " : " + cl.BaseClassName : "" ) );

            if ( args.Length > 1 )
            {
                Console.WriteLine( "// Rows of " + args[1] );
                using ( var searcher = new ManagementObjectSearcherWrapper( scope, new ObjectQueryWrapper( args[1] ) ) )
                {
                    foreach ( ManagementBaseObjectWrapper row in searcher.Get() )
                    {
                        // __RELPATH is the WMI system property that names an instance by its class
                        // and key values.
                        Console.WriteLine( "//   " + row.SystemProperties["__RELPATH"].Value );
                        foreach ( PropertyDataWrapper property in row.Properties )
                            Console.WriteLine( "//     " + property.Name + " = " + property.Value );
                    }
                }
            }

            var options = new GeneratorOptions();
            options.RootManagementNamespace = "Cybelio.CIMTool.Generated.Mgmt";
            options.ManagementNamespace = scope.Name;
            options.ManagementPrefix = "IIs";
            options.RootSerializationNamespace = "Cybelio.CIMTool.Generated.Mgmt." + scope.Name;
            options.SerializationNamespace = "Types";
            options.SerializationPrefix = "IIsS";
            using ( var codeProvider = new CodeProvider( CodeLanguage.CSharp, options ) )
            {
                var codeGeneratorOptions = new CodeGeneratorOptions();
                // The C bracing style puts each opening brace on its own line.
                codeGeneratorOptions.BracingStyle = "C";
                var root = new Namespace( codeProvider, scope );
                // Each Generate call has to run before its namespace is read and written;
                // management code goes out first, then serialization code.
                root.GenerateManagementCode();
                codeProvider.CodeDomProvider.GenerateCodeFromNamespace( root.ManagementCodeNamespace, Console.Out, codeGeneratorOptions );
                root.GenerateSerializationCode();
                codeProvider.CodeDomProvider.GenerateCodeFromNamespace( root.SerializationNamespace.SerializationCodeNamespace, Console.Out, codeGeneratorOptions );
            }
        }
    }
}
