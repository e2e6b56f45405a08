/*
 * Supplies the editable tap list shown in CollectionButton's window and writes edits back to the
 * selected filter parameters. CollectionDataObject wraps each double so a grid row can edit it and
 * raise change notification. fill copies a Taps list into TapsCollection. OK copies the rows into
 * the DFEParams or FFEParams that is selected at the moment it is pressed, sets that object's
 * manual flag when anything differs, and raises Ok_Cancel_clicked. Cancel raises the same event
 * without writing anything.
 */
using Fenlato.DSO.DotNet.SystemFramework;
using ML;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Syncfusion.SfSkinManager;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.TreeView.Engine;
using System.Windows.Media;
using Syncfusion.Windows.PropertyGrid;
using System.Collections.Specialized;

namespace DSOGen3.UserControls
{
    /// <summary>
    /// One editable grid row. Setting Data raises PropertyChanged every time, even when the value
    /// is unchanged.
    /// </summary>
    public class CollectionDataObject : INotifyPropertyChanged
    {
        private double _data;

        public double Data
        {
            get { return _data; }
            set
            {
                _data = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.Data)));
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
    }


    /// <summary>
    /// Interaction logic for CollectionPropertyGrid.xaml
    /// </summary>
    public partial class CollectionPropertyGrid : UserControl, IMLVisual, INotifyPropertyChanged
    {
        Brush _frgBrush;

        public Brush FrgColor
        {
            get
            {
                return _frgBrush;
            }
            set
            {
                _frgBrush = value;
            }
        }


        /// <summary>
        /// A single event shared by OK and Cancel, so subscribers cannot tell which button was
        /// pressed.
        /// </summary>
        public delegate void onOk_Cancel_Clicked();
        public event onOk_Cancel_Clicked Ok_Cancel_clicked;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Bound from XAML through the DataContext that the constructor sets to this control.
        /// </summary>
        public ObservableCollection<CollectionDataObject> TapsCollection { get; set; }

        /// <summary>
        /// Clears the rows, then copies taps in order. When nothing is selected in the main
        /// property grid, the list stays empty whatever taps holds.
        /// </summary>
        public void fill(ObservableCollection<Double> taps)
        {
            TapsCollection.Clear();
            if (MainController.GetManager().PropertyGridObj.PropertyInfoGrid.SelectedObject != null)
            {
                foreach (var tap in taps)
                {
                    TapsCollection.Add(new CollectionDataObject { Data = tap });
                }
            }
            Notify(nameof(TapsCollection));
        }

        public static readonly DependencyProperty RowStyleSelectorProperty = DependencyProperty.Register("RowStyleSelector", typeof(System.Windows.Style), typeof(CollectionPropertyGrid));

        public System.Windows.Style RowStyleSelector
        {
            get { return (System.Windows.Style)GetValue(RowStyleSelectorProperty); }
            set { SetValue(RowStyleSelectorProperty, value); }
        }

        public void Notify(string PropName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropName));
            }
        }

        public CollectionPropertyGrid()
        {
            InitializeComponent();
            // The row style is chosen once, from the theme at construction; ChangeVisual does not
            // revisit it.
            RowStyleSelector = App.Context.UserSettings.Theme == MLThemes.Themes.Dark ? Application.Current.Resources["rowStyleDark"] as Style : Application.Current.Resources["rowStyleLight"] as Style;
            // Setting the DataContext to this control lets the XAML bind to TapsCollection and
            // RowStyleSelector.
            this.DataContext = this;
            this.TapsCollection = new ObservableCollection<CollectionDataObject>();
            this.TapsCollection.CollectionChanged += TapsCollection_CollectionChanged;

            ChangeVisual(App.Context.UserSettings.Theme);

        }

        private void TapsCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Writes the edited rows back into the selected DFEParams or FFEParams, then raises
        /// Ok_Cancel_clicked. If the selection is neither type, nothing is written but the event
        /// still fires.
        /// </summary>
        private void btn_ok_OnClick(object sender, RoutedEventArgs e)
        {
            var tree = ((MainController.GetManager().FiltersTemplateTreeView.tvFiltersTemplates.SelectedItem as TreeViewNode)?.Content);
            if (MainController.GetManager().PropertyGridObj.PropertyInfoGrid.SelectedObject is DFEParams)
            {
                DFEParams dfe = MainController.GetManager().PropertyGridObj.PropertyInfoGrid.SelectedObject as DFEParams;
                // A count change replaces the whole list and updates NumberOfTaps. For example, 3
                // stored taps and 5 rows give IsManual true, NumberOfTaps 5, and a Taps list
                // holding the 5 row values.
                if (dfe.Taps.Count != TapsCollection.Count)
                {
                    dfe.IsManual = true;
                    dfe.NumberOfTaps = TapsCollection.Count;
                    dfe.Taps.Clear();
                    foreach(var item in TapsCollection)
                    {
                        dfe.Taps.Add(item.Data);
                    }
                }
                else
                {
                    // With equal counts, only differing entries are written. For example, [0.1,
                    // 0.5, 0.1] against rows [0.1, 0.6, 0.1] updates index 1 and sets IsManual. If
                    // every entry matches, IsManual keeps its previous value and is not reset to
                    // false.
                    for (int i = 0; i < TapsCollection.Count; i++)
                    {
                        if (dfe.Taps[i] != TapsCollection[i].Data)
                        {
                            dfe.IsManual = true;
                            dfe.Taps[i] = TapsCollection[i].Data;
                        }
                    }
                }
            }
            else if(MainController.GetManager().PropertyGridObj.PropertyInfoGrid.SelectedObject is FFEParams)
            {
                // Mirrors the DFEParams branch, except that the flag here is ManualTaps.
                FFEParams ffe = MainController.GetManager().PropertyGridObj.PropertyInfoGrid.SelectedObject as FFEParams;
                if (ffe.Taps.Count != TapsCollection.Count)
                {
                    ffe.ManualTaps = true;
                    ffe.NumberOfTaps = TapsCollection.Count;
                    ffe.Taps.Clear();
                    foreach (var item in TapsCollection)
                    {
                        ffe.Taps.Add(item.Data);
                    }
                }
                else
                {
                    for (int i = 0; i < TapsCollection.Count; i++)
                    {
                        if (ffe.Taps[i] != TapsCollection[i].Data )
                        {
                            ffe.ManualTaps = true;
                            ffe.Taps[i] = TapsCollection[i].Data;
                        }
                    }
                }

            }
            if (Ok_Cancel_clicked != null)
                Ok_Cancel_clicked();
        }

        /// <summary>
        /// The buttons use visualStyle, but the grid skin is picked from the saved user theme,
        /// Office2019Black for Dark and Office2019White otherwise.
        /// </summary>
        public void ChangeVisual(MLThemes.Themes visualStyle)
        {
            btn_ok.ChangeVisual(visualStyle);
            btn_cancel.ChangeVisual(visualStyle);
            Theme theme = new Theme();
            theme.ThemeName = App.Context.UserSettings.Theme == MLThemes.Themes.Dark ? "Office2019Black":"Office2019White";

            SfSkinManager.SetTheme(this.grdTaps, theme);
        }

        public void ChangeVisual(DependencyObject obj, string resourcePath)
        {
        }

        /// <summary>
        /// Nothing is written back, and the edited rows stay in TapsCollection until the next fill
        /// clears them.
        /// </summary>
        private void btn_cancel_OnClick(object sender, RoutedEventArgs e)
        {
            if (Ok_Cancel_clicked != null)
                Ok_Cancel_clicked();
        }

        
    }
}
