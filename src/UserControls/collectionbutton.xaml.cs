/*
 * Shows a button that opens a small chromeless window for editing the Taps list of whichever
 * DFEParams or FFEParams object is selected in the main property grid. The editor grid is created
 * once in the constructor and reused, while a new window is built on every click. Each click fills
 * the grid from the current selection and subscribes to the grid's single OK/Cancel event, whose
 * handler closes the newest window. Theme comes from user settings at construction.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Fenlato.DSO.DotNet.SystemFramework;


using ML;
using Fenlato.UIUtilities;
using System.Timers;
using System.Windows.Automation;
using DSOGen3.UserControls;

namespace DSOGen3.UserControls
{
    /// <summary>
    /// Interaction logic for CollectionButton.xaml
    /// </summary>
    public partial class CollectionButton : UserControl, IMLVisual, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the editor grid that every opened window displays; the constructor assigns it
        /// once, so edits and subscriptions live on one shared instance.
        /// </summary>
        public static readonly DependencyProperty TapsPropertyGridProperty = DependencyProperty.Register("TapsPropertyGrid", typeof(CollectionPropertyGrid), typeof(CollectionButton));
        
        public CollectionPropertyGrid TapsPropertyGrid
        {
            get { return (CollectionPropertyGrid)GetValue(TapsPropertyGridProperty); }
            set { SetValue(TapsPropertyGridProperty, value); }
        }

        public static readonly DependencyProperty TapsCollectionProperty = DependencyProperty.Register("TapsCollection", typeof(ObservableCollection<Double>), typeof(CollectionButton));

        public ObservableCollection<Double> TapsCollection
        {
            get { return (ObservableCollection<Double>)GetValue(TapsCollectionProperty); }
            set { SetValue(TapsCollectionProperty, value); }
        }

        public MLButton BtnOpenDialog
        {
            get { return btnOpenDialog; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Replaced on every click, so the close handler always acts on the window created most
        /// recently.
        /// </summary>
        public MLChromelessWindow tapsWindow;
        public Syncfusion.Windows.PropertyGrid.PropertyGrid propertyGrid;
        MLPopup popup = new MLPopup();


        public CollectionButton()
        {
            // Both properties are assigned before InitializeComponent, so they already hold these
            // instances when the XAML loads.
            this.TapsCollection = new ObservableCollection<Double>();
            this.TapsPropertyGrid = new CollectionPropertyGrid();
            InitializeComponent();
            // ChangeVisual styles btnOpenDialog, which exists only after InitializeComponent, so
            // this call has to come after it.
            ChangeVisual(App.Context.UserSettings.Theme);
        }

      

        /// <summary>
        /// Builds a fresh window, themes and sizes it, loads the selection's taps into the shared
        /// grid, then shows it modelessly with Show.
        /// </summary>
        private void btnOpenDialog_OnClick(object sender, RoutedEventArgs e)
        {


            tapsWindow = new MLChromelessWindow();

            tapsWindow.ChangeVisual(App.Context.UserSettings.Theme);

            tapsWindow.ResizeMode = ResizeMode.NoResize;
            tapsWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            tapsWindow.ShowInTaskbar = false;

            tapsWindow.Content = this.TapsPropertyGrid;
            // The Taps source depends on the selection's runtime type: a DFEParams selection
            // supplies its own Taps, and any other selection is read as FFEParams.
            if(MainController.GetManager().PropertyGridObj.PropertyInfoGrid.SelectedObject is DFEParams)
            this.TapsPropertyGrid.fill((MainController.GetManager().PropertyGridObj.PropertyInfoGrid.SelectedObject as DFEParams).Taps);
            else
                this.TapsPropertyGrid.fill((MainController.GetManager().PropertyGridObj.PropertyInfoGrid.SelectedObject as FFEParams).Taps);

            // The grid raises this one event for both OK and Cancel, so either button closes the
            // window. The grid is reused, so the handler is removed first to keep exactly one.
            TapsPropertyGrid.Ok_Cancel_clicked -= TapsPropertyGrid_Ok_Cancel_clicked;
            TapsPropertyGrid.Ok_Cancel_clicked += TapsPropertyGrid_Ok_Cancel_clicked;


            // Fixed at 260 by 260; the NoResize mode set above keeps the user from changing it.
            tapsWindow.Width = 260;
            tapsWindow.Height = 260;

            tapsWindow.Show();
        }

        /// <summary>
        /// Runs for both OK and Cancel, because the grid raises the same event for each.
        /// </summary>
        private void TapsPropertyGrid_Ok_Cancel_clicked()
        {

          

            tapsWindow.Close();
        }




        /// <summary>
        /// Restyles only the open button; the grid applies its own theme in its constructor.
        /// </summary>
        public void ChangeVisual(MLThemes.Themes visualStyle)
        {
            btnOpenDialog.ChangeVisual(visualStyle);
        }

        public void ChangeVisual(DependencyObject obj, string resourcePath)
        {
           
        }
    }
}
