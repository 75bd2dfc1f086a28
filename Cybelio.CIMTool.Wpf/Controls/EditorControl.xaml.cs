namespace Cybelio.CIMTool.Wpf.Controls
{
    using System.IO;
    using Microsoft.Win32;
    using AvalonDock;
    using System.Management;
    using System.Windows;
    using System.Windows.Controls;

    
    public partial class EditorControl : UserControl
    {
        /// <summary>
        /// Text is loaded only through LoadFromStream; the stream is passed straight to the
        /// AvalonEdit TextEditor.
        /// </summary>
        public EditorControl()
        {
            InitializeComponent();
        }
        public void LoadFromStream(Stream theStream)
        {
            textEditor.Load(theStream);
        }
    }
}
