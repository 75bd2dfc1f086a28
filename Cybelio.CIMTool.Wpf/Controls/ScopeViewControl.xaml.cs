/*
 * Code-behind for a WPF user control that builds its XAML-defined content on construction and
 * attaches a handler to DataContextChanged, so each change of data context reaches
 * ScopeViewControl_DataContextChanged.
 */
namespace Cybelio.CIMTool.Wpf.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using Cybelio.CIMTool.Wpf.Types;

    /// <summary>
    /// Interaction logic for ScopeViewControl.xaml
    /// </summary>
    public partial class ScopeViewControl : UserControl
    {
        public ScopeViewControl()
        {
            InitializeComponent();
            DataContextChanged += ScopeViewControl_DataContextChanged;
        }

        void ScopeViewControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            
        }
    }

}
