/*
 * Dialog window whose button sets DialogResult to true and closes it, so ShowDialog returns true
 * to its caller.
 */
namespace Cybelio.CIMTool.Wpf.Forms
{
    using System.Windows;

    public partial class GeneratorOptionsWindow : Window
    {
        public GeneratorOptionsWindow()
        {            
            InitializeComponent();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

    }
}
