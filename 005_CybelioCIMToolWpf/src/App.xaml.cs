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
            // Marking every UI exception as handled hides it and keeps the app running, possibly
            // in a partial state.
            e.Handled = true;
        }
	}
}
