namespace Cybelio.CIMTool.Wpf {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.WpfPropertyGrid;
    using AvalonDock.Layout;
    using Cybelio.CIMTool.Wpf.Types;
    /// <summary>
    /// MainWindow
    /// </summary>
    public partial class MainWindow : System.Windows.Window {
        /// <summary>
        /// Set by the last window constructed; null until one is constructed.
        /// </summary>
        private static Cybelio.CIMTool.Wpf.MainWindow instance;
        
        public MainWindow() {
            this.InitializeComponent();
            instance = this;
        }
        
        public static Cybelio.CIMTool.Wpf.MainWindow Instance {
            get { return instance; }
        }

        /// <summary>
        /// Requires DataContext to be a CIMTool. Any other object makes this cast throw, and null
        /// makes every Data.SelectedItem access below throw.
        /// </summary>
        private Cybelio.CIMTool.Wpf.Types.CIMTool Data {
            get { return (Cybelio.CIMTool.Wpf.Types.CIMTool)DataContext; }
        }
        public Cybelio.CIMTool.Types.BaseElement SelectedElement
        {
            get
            {
                // Null when the grid shows something else, such as a tree node that is not a
                // BaseElement.
                return propertyGrid.SelectedObject as Cybelio.CIMTool.Types.BaseElement;
            }
            set
            {
                // Compared by reference. The metadata repository is cleared only when the
                // selection really changes, and before the grid gets the new object.
                if (propertyGrid.SelectedObject != value)
                {
                    MetadataRepository.Clear();
                    propertyGrid.SelectedObject = value;
                }
            }
        }

        /// <summary>
        /// Sets the grid directly rather than through SelectedElement, so a tree selection does not
        /// clear the metadata repository. An item that is not a NodeBase leaves Data.SelectedItem
        /// null.
        /// </summary>
        private void TreeView_SelectedItemChanged_1(object sender, RoutedPropertyChangedEventArgs<object> e) {
            Data.SelectedItem = e.NewValue as Wpf.Types.NodeBase;
            propertyGrid.SelectedObject = e.NewValue;
        }

        private void NewQueryMenuItem_Click(object sender, RoutedEventArgs e) {
            // Only a class node opens a query; any other selection does nothing.
            if (Data.SelectedItem is Cybelio.CIMTool.Wpf.Types.ClassNode)
            {
                ClassNode classNode = (ClassNode)Data.SelectedItem;

                var document = new LayoutDocument();
                document.Title = "Query: " + classNode.Name;
                var queryControl = new Cybelio.CIMTool.Wpf.Controls.QueryControl();
                queryControl.VerticalAlignment = VerticalAlignment.Stretch;
                queryControl.HorizontalAlignment = HorizontalAlignment.Stretch;

                // The query runs in the scope of the class node's parent. A class named
                // Win32_Process gives "select * from Win32_Process".
                queryControl.Scope = classNode.Parent.ManagementScope;
                queryControl.QueryString = "select * from " + classNode.Name;
                document.Content = queryControl;
                this.layoutDocumentPane.Children.Add(document);
            }
        }

        private void GenerateCodeMenuItem_Click(object sender, RoutedEventArgs e) {
            // The scope comes from a class node's parent, a classes node or a namespace node. With
            // any other selection it stays null and nothing happens.
            Cybelio.CIMTool.Types.ManagementScopeWrapper managementScope = null;
            if (Data.SelectedItem is Cybelio.CIMTool.Wpf.Types.ClassNode)
            {
                ClassNode classNode = (ClassNode)Data.SelectedItem;
                managementScope = classNode.Parent.ManagementScope;
            }
            else if (Data.SelectedItem is Cybelio.CIMTool.Wpf.Types.ClassesNode)
            {
                ClassesNode classesNode = (ClassesNode)Data.SelectedItem ;
                managementScope = classesNode.ManagementScope;
            }
            else if (Data.SelectedItem is Cybelio.CIMTool.Wpf.Types.NamespaceNode)
            {
                var nsNode = (NamespaceNode)Data.SelectedItem;
                managementScope =  nsNode.ManagementScope;
            }
            if (managementScope != null)
            {

                // These are defaults shown in the options dialog, where they can be changed. The
                // serialization and storage roots append the scope name, so a scope named CIMV2
                // gives "Cybelio.CIMTool.Generated.Mgmt.CIMV2".
                var options = new Cybelio.CIMTool.CodeGenerator.GeneratorOptions();
                options.RootManagementNamespace = "Cybelio.CIMTool.Generated.Mgmt";
                options.ManagementNamespace = managementScope.Name;
                options.ManagementPrefix = "IIs";

                options.RootSerializationNamespace = "Cybelio.CIMTool.Generated.Mgmt." + managementScope.Name;
                options.SerializationNamespace = "Types";
                options.SerializationPrefix = "IIsS";

                options.RootStorageNamespace = "Cybelio.CIMTool.Generated.Mgmt." + managementScope.Name;
                options.StorageNamespace = "Storage";
                options.StoragePrefix = "IIsStg";


                var optionsWindow = new Cybelio.CIMTool.Wpf.Forms.GeneratorOptionsWindow();
                optionsWindow.DataContext = options;
                var dialogResult = optionsWindow.ShowDialog();
                // ShowDialog returns a nullable bool. Only an explicit true goes on, so cancelling
                // or closing the dialog generates nothing.
                if (dialogResult == true)
                {

                    // Both documents are built inside this block, before the provider is disposed.
                    using (var codeProvider = new Cybelio.CIMTool.CodeGenerator.CodeProvider(Cybelio.CIMTool.CodeGenerator.CodeLanguage.CSharp, options))
                    {
                        var root = new Cybelio.CIMTool.CodeGenerator.Namespace(codeProvider, managementScope);
                        root.GenerateManagementCode();
                        using (var memoryStream = new System.IO.MemoryStream())
                        {
                            // Disposing the writer also closes memoryStream, so the editor has to
                            // load inside this block.
                            using (var memoryWriter = new System.IO.StreamWriter(memoryStream))
                            {
                                var codeGeneratorOptions = new System.CodeDom.Compiler.CodeGeneratorOptions();
                                codeGeneratorOptions.BracingStyle = "C";
                                codeProvider.CodeDomProvider.GenerateCodeFromNamespace(root.ManagementCodeNamespace, memoryWriter, codeGeneratorOptions);
                                // Flush moves the writer's buffered text into memoryStream.
                                // Without it the editor could get a partly written or empty
                                // stream.
                                memoryWriter.Flush();
                                var layoutDocument = new LayoutDocument();
                                layoutDocument.Title = "Scope: " + managementScope.Name;

                                var editor = new Cybelio.CIMTool.Wpf.Controls.EditorControl();
                                // Writing left the position at the end, and the editor reads from
                                // the start.
                                memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
                                editor.LoadFromStream(memoryStream);
                                editor.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                                editor.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;

                                layoutDocument.Content = editor;
                                layoutDocumentPane.Children.Add(layoutDocument);
                            }
                        }

                        root.GenerateSerializationCode();
                        using (var memoryStream = new System.IO.MemoryStream())
                        {
                            using (var memoryWriter = new System.IO.StreamWriter(memoryStream))
                            {
                                var codeGeneratorOptions = new System.CodeDom.Compiler.CodeGeneratorOptions();
                                codeGeneratorOptions.BracingStyle = "C";
                                codeProvider.CodeDomProvider.GenerateCodeFromNamespace(root.SerializationNamespace.SerializationCodeNamespace, memoryWriter, codeGeneratorOptions);
                                memoryWriter.Flush();
                                var layoutDocument = new LayoutDocument();
                                // Same title as the management document, so the two tabs are told
                                // apart only by their content.
                                layoutDocument.Title = "Scope: " + managementScope.Name;

                                var editor = new Cybelio.CIMTool.Wpf.Controls.EditorControl();
                                memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
                                editor.LoadFromStream(memoryStream);
                                editor.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                                editor.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;

                                layoutDocument.Content = editor;
                                layoutDocumentPane.Children.Add(layoutDocument);
                            }
                        }


                    }
                }

            }
        }

        private void VisualizeNamespace_Click(object sender, RoutedEventArgs e) {
            if (Data.SelectedItem is Cybelio.CIMTool.Wpf.Types.NamespaceNode)
            {
                var nsNode = (NamespaceNode)Data.SelectedItem;
                var document = new LayoutDocument();
                document.Title = "Namespace: " + nsNode.Name;
                var scopeView = new Cybelio.CIMTool.Wpf.Controls.ScopeViewControl();
                scopeView.VerticalAlignment = VerticalAlignment.Stretch;
                scopeView.HorizontalAlignment = HorizontalAlignment.Stretch;
                var viewModel = new Controls.ScopeViewModel();
                viewModel.SetNamespace(nsNode);

                scopeView.DataContext = viewModel;

                document.Content = scopeView;
                this.layoutDocumentPane.Children.Add(document);
            }
        }

        /// <summary>
        /// Works from Data.SelectedItem, the item last selected through
        /// TreeView_SelectedItemChanged_1.
        /// </summary>
        private void TreeView_ContextMenuOpening_1(object sender, ContextMenuEventArgs e) {
            if (Data.SelectedItem is Cybelio.CIMTool.Wpf.Types.ClassNode)
            {
                NewQueryMenuItem.IsEnabled = true;
            }
            else
            {
                NewQueryMenuItem.IsEnabled = false;
            }
            if (Data.SelectedItem is Cybelio.CIMTool.Wpf.Types.NamespaceNode)
            {
                // Code generation and visualization are offered only for a namespace node, though
                // GenerateCodeMenuItem_Click also handles class and classes nodes.
                GenerateCodeMenuItem.IsEnabled = true;
                VisualizeNamespace.IsEnabled = true;
            }
            else
            {
                GenerateCodeMenuItem.IsEnabled = false;
                VisualizeNamespace.IsEnabled = false;
            }
        }
    }
}
