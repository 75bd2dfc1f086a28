using Cybelio.CIMTool.Types;
using System;
using System.ComponentModel;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Cybelio.CIMTool.Wpf.Controls
{


    /// <summary>
    /// Interaction logic for QueryControl.xaml
    /// </summary>
    public partial class QueryControl : UserControl, INotifyPropertyChanged
    {
        private ManagementScopeWrapper scope;
        private string queryString = null;
        private ManagementObjectCollectionWrapper queryResults = null;

        public event PropertyChangedEventHandler PropertyChanged;

        public QueryControl()
        {
            InitializeComponent();
            // Setting DataContext to the control itself lets the XAML bind to Scope, QueryString
            // and QueryResults here.
            DataContext = this;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                PropertyChanged(this, e);
            }
        }

        public ManagementScopeWrapper Scope
        {
            get
            {
                return scope;
            }

            set
            {
                if (scope != value)
                {
                    scope = value;
                    OnPropertyChanged("Scope");
                }
            }
        }

        public string QueryString
        {
            get
            {
                return queryString;
            }

            set
            {
                if (queryString != value)
                {
                    queryString = value;
                    OnPropertyChanged("QueryString");
                }
            }
        }

        public ManagementObjectCollectionWrapper QueryResults
        {
            get
            {
                return queryResults;
            }

            set
            {
                if (queryResults == value)
                    return;
                queryResults = value;
                OnPropertyChanged("QueryResults");
            }
        }

        /// <summary>
        /// Runs QueryString against Scope and shows the results in the grid; a null, empty or
        /// whitespace-only query returns without touching the grid.
        /// </summary>
        public void ExecuteQuery()
        {
            string queryString = QueryString;
            if (queryString != null)
            {
                // Leading and trailing blanks are removed, so "  " counts as empty and is not sent
                // as a query.
                queryString = queryString.Trim();
                if (queryString.Length == 0)
                    return;
            }
            else
            {
                return;
            }
            var query = new ObjectQueryWrapper(queryString);
            using (var searcher = new ManagementObjectSearcherWrapper(scope, query))
            {
                // ItemsSource is cleared before the columns so the grid drops the previous
                // result's generated columns and does not keep them for the new result set. Both
                // go before the query runs, so a failed query leaves the grid empty.
                dataGrid.ItemsSource = null;
                dataGrid.Columns.Clear();
                var results = searcher.Get();
                var view = new BindingListCollectionView(results);

                // subscribe to the view's item changed notifications
                view.CurrentChanged += view_CurrentChanged;

                dataGrid.ItemsSource = view;
            }
        }

        /// <summary>
        /// Pushes the grid's current row to MainWindow.Instance.SelectedElement; a row that is not
        /// a BaseElement sets it to null.
        /// </summary>
        void view_CurrentChanged(object sender, EventArgs e)
        {
            // this is where we want to handle item(object) selection   
            // updates the selected item to currentItem
            var view = (BindingListCollectionView)sender;
            var currentItem = view.CurrentItem as BaseElement;
            MainWindow.Instance.SelectedElement = currentItem;
        }

        /// <summary>
        /// ExecuteQuery empties the grid before the query runs, so a failed query leaves no earlier
        /// result to be taken for it; its error is shown here.
        /// </summary>
        private void ExecuteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ExecuteQuery();
            }
            catch( Exception ex )
            {
                MessageBox.Show( ex.Message, "CIMTool", MessageBoxButton.OK, MessageBoxImage.Error );
            }
        }
    }
}
