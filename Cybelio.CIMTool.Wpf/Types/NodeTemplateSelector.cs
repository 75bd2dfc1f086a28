/*
 * Chooses the WPF DataTemplate for each tree item by its runtime type, looking up a resource key
 * matched to that type from the container element. The checks run in order and the first match
 * wins, so subclasses get their base type's template: a RootNamespace gets NamespaceTemplate, and
 * both ClassQualifiers and PropertyQualifiers get QualifiersTemplate. When no type matches or the
 * key is not found, null is returned.
 */
using System.Windows.Controls;
using System.Windows;

namespace Cybelio.CIMTool.Wpf.Types
{
    public class NodeTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DataTemplate dt = null;
            // The container must be a FrameworkElement whenever one of the type checks below
            // matches; otherwise the cast gives null and the lookup call throws.
            FrameworkElement feItem = container as FrameworkElement;

            {
                if ( item is ClassNode )
                {
                    // TryFindResource searches the element, its ancestors and then the application
                    // resources, and returns null instead of throwing when the key is missing; the
                    // as-cast also yields null for a resource that is not a DataTemplate.
                    dt = feItem.TryFindResource( "ClassTemplate" ) as DataTemplate;
                }
                else if ( item is NamespaceNode )
                {
                    dt = feItem.TryFindResource( "NamespaceTemplate" ) as DataTemplate;
                }
                else if ( item is CIMTool )
                {
                    dt = feItem.TryFindResource( "CIMToolTemplate" ) as DataTemplate;
                }
                else if ( item is NamespacesNode )
                {
                    dt = feItem.TryFindResource( "NamespacesTemplate" ) as DataTemplate;
                }
                else if ( item is ClassesNode )
                {
                    dt = feItem.TryFindResource( "ClassesTemplate" ) as DataTemplate;
                }
                else if ( item is BaseClassNode )
                {
                    dt = feItem.TryFindResource( "BaseClassTemplate" ) as DataTemplate;
                }
                else if ( item is PropertiesNode )
                {
                    dt = feItem.TryFindResource( "PropertiesTemplate" ) as DataTemplate;
                }
                else if ( item is DescendantsNode )
                {
                    dt = feItem.TryFindResource( "DescendantsTemplate" ) as DataTemplate;
                }
                else if ( item is QualifiersBase)
                {
                    dt = feItem.TryFindResource( "QualifiersTemplate" ) as DataTemplate;
                }
                else if ( item is RelatedClassesNode )
                {
                    dt = feItem.TryFindResource( "RelatedClassesTemplate" ) as DataTemplate;
                }
                else if ( item is PropertyNode)
                {
                    dt = feItem.TryFindResource( "PropertyTemplate" ) as DataTemplate;
                }
                else if ( item is Qualifier )
                {
                    dt = feItem.TryFindResource( "QualifierTemplate" ) as DataTemplate;
                }
            
            }
            

            return dt;
        }
    }
}
