using System.Management;
using System.Windows;
using System.Windows.Threading;

using Cybelio.CIMTool.Types;
using Cybelio.CIMTool.Wpf.Types;

namespace Cybelio.CIMTool.Wpf
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
        protected override void OnStartup( StartupEventArgs e )
        {
            // Registered before base startup so that errors raised while the main window loads are
            // also caught.
            System.Windows.Application.Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(AppDispatcherUnhandledException);

            base.OnStartup( e );
        }

        private void AppDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // A UI exception is shown to the user, then marked handled so the app keeps running.
            MessageBox.Show( e.Exception.Message, "CIMTool", MessageBoxButton.OK, MessageBoxImage.Error );
            e.Handled = true;
        }
	}
}
