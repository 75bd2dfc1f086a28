/*
 * Emits a factory type with a static CreateObject method for the namespace. The method switches on
 * a ManagementObject's class name and constructs the matching generated class, or a BaseElement
 * for any other name. The method body is assembled as source text and attached as a snippet
 * member. The type is then added to the parent namespace's CodeNamespace.
 */
namespace Cybelio.CIMTool.CodeGenerator
{
    using System;
    using System.Management;
    using System.CodeDom;
    using System.Collections.Generic;
    using System.Text;


    public class NamespaceClassFactory : NamedElement
    {

        private CodeTypeDeclaration codeTypeDeclaration;

        public NamespaceClassFactory( Namespace theParent)
            : base(theParent)
        {

        }


        public Namespace Namespace
        {
            get
            {
                
                // If Parent is a Class, its namespace is used. Otherwise Parent is cast, which
                // throws InvalidCastException if it is neither a Class nor a Namespace.
                if (Parent is Class)
                {
                    return ((Class)Parent).Namespace;
                }
                return (Namespace)Parent;
            }
        }


        public CodeTypeDeclaration CodeTypeDeclaration
        {
            get
            {
                // Created on first read with the current Name, so Name must be set before this is
                // used.
                if (codeTypeDeclaration == null)
                {
                    codeTypeDeclaration = new CodeTypeDeclaration(Name);
                }
                return codeTypeDeclaration;
            }
        }


        public override void GenerateManagementCode()
        {
            CodeTypeDeclaration codeTypeDeclaration = CodeTypeDeclaration;
            List<Class> allClasses = new List<Class>();
            foreach (NamedElement namedElement in Namespace.Elements.Values)
            {
                if (namedElement is Class)
                {
                    allClasses.Add((Class)namedElement);
                }
            }
            // Twelve spaces of indentation for each line of the emitted method.
            string indent =  new string(' ', 4*3);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(indent + "public static BaseElement CreateObject( System.Management.ManagementObject theManagementObject,bool disposeManagementObject = false)");
            sb.AppendLine(indent + "{");
            sb.AppendLine(indent + "    if(theManagementObject == null)");
            sb.AppendLine(indent + "    {");
            sb.AppendLine(indent + "        throw new ArgumentNullException(\"theManagementObject\");");
            sb.AppendLine(indent + "    }");
            sb.AppendLine(indent + "    BaseElement result = null;");
            sb.AppendLine(indent + "    string className = theManagementObject.Path.ClassName;");
            sb.AppendLine(indent + "    switch (className)");
            sb.AppendLine(indent + "    {");

            // The sorted order fixes the order of the emitted case labels. Keys come from the
            // dictionary keys, so no case label repeats.
            allClasses.Sort(new ClassComparer());

            foreach (Class @class in allClasses)
            {
                // A class with Key "X_Disk" and Name "Disk" yields: case "X_Disk": result = new
                // Disk( theManagementObject, disposeManagementObject); break;
                sb.AppendLine(indent + "        case \"" + @class.Key + "\":");
                sb.AppendLine(indent + "            result = new " + @class.Name + "( theManagementObject, disposeManagementObject);");
                sb.AppendLine(indent + "            break;");
            }
            // Any class name not in this namespace still gets a BaseElement wrapper rather than
            // null.
            sb.AppendLine(indent + "        default:");
            sb.AppendLine(indent + "            result = new BaseElement( theManagementObject, disposeManagementObject);");
            sb.AppendLine(indent + "            break;");
            sb.AppendLine(indent + "    }");
            sb.AppendLine(indent + "    return result;");
            sb.AppendLine(indent + "}");

            CodeSnippetTypeMember csm = new CodeSnippetTypeMember(sb.ToString());
            codeTypeDeclaration.Members.Add(csm);

            // Each call appends another snippet member and adds the type again, so this should run
            // once per namespace.
            Namespace.ManagementCodeNamespace.Types.Add(codeTypeDeclaration);

        }
    }

}
