/*
 * Wraps an ML property grid that edits one BaseFilterParams object. The constructor points the
 * grid at App.Context's custom editors and hidden-property list, and refills a shared list of
 * names to hide. On load the grid receives filterParams, so that property must be set before the
 * control loads. Edits are forwarded through OnSignalPropertyValueChanged, and property generation
 * through OnAutoGeneratingPropertyGridItem.
 */
using Fenlato.DSO.DotNet.SystemFramework;
using Syncfusion.Windows.PropertyGrid;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DSOGen3.Sections
{
    /// <summary>
    /// Interaction logic for PropertyGridInfo.xaml
    /// </summary>
    public partial class PropertyGridInfo : UserControl
    {
        /// <summary>
        /// Raised with the inner grid as sender, not this control.
        /// </summary>
        public delegate void OnSignalPropertyValueChangedEventHandler(ML.MLPropertyGrid sender, Syncfusion.Windows.PropertyGrid.ValueChangedEventArgs args);
        public event OnSignalPropertyValueChangedEventHandler OnSignalPropertyValueChanged;

        public delegate void OnAutoGeneratingPropertyGridItemEventHandler(object sender, AutoGeneratingPropertyGridItemEventArgs e);
        public event OnAutoGeneratingPropertyGridItemEventHandler OnAutoGeneratingPropertyGridItem;

        private BaseFilterParams _basefilterparams;

        public Fenlato.DSO.DotNet.SystemFramework.BaseFilterParams filterParams
        {
            get { return _basefilterparams; }
            // Only stores the object; once loaded, the grid keeps showing the earlier value.
            set { _basefilterparams = value; }
        }


        public bool ShowSearchBox
        {
            // True when either part is visible; the setter always switches both together.
            get
            {
                return PropertyInfoGrid.SearchBoxVisibility == Visibility.Visible ||
                    PropertyInfoGrid.ButtonPanelVisibility == Visibility.Visible;
            }
            set
            {
                if (value)
                {
                    PropertyInfoGrid.SearchBoxVisibility = Visibility.Visible;
                    PropertyInfoGrid.ButtonPanelVisibility = Visibility.Visible;
                }
                else
                {
                    PropertyInfoGrid.SearchBoxVisibility = Visibility.Collapsed;
                    PropertyInfoGrid.ButtonPanelVisibility = Visibility.Collapsed;
                }
            }
        }

        public ML.MLPropertyGrid mLPropertyGrid
        {
            get { return PropertyInfoGrid; }
        }
        public PropertyGridInfo()
        {
            this.InitializeComponent();

            this.DataContext = App.Context;

            UpdateCustomEditorCollectionSource();

            PropertyInfoGrid.HidePropertiesCollection = App.Context.HidePropertyItems;
            PropertyInfoGrid.ChangeVisual(App.Context.UserSettings.Theme);

            // ConnectionContext.hidePropertyItems is cleared and refilled on every construction,
            // so the most recently constructed control decides its contents; under PAM4 coding it
            // also hides UseTDECQEqualizer.
            ConnectionContext.hidePropertyItems.Clear();
            ConnectionContext.hidePropertyItems.Add("Dispatcher");
           
            if (App.Context.UserSettings.SignalCoding == SignalCodingEnum.PAM4)
            {
                ConnectionContext.hidePropertyItems.Add("UseTDECQEqualizer");
            }
        }

        /// <summary>
        /// Rebuilds the custom editor collection in App.Context and hands the new collection to the
        /// grid; the constructor calls it before setting the hidden properties.
        /// </summary>
        public void UpdateCustomEditorCollectionSource()
        {
            App.Context.InitializeCustomEditorsCollection();
            PropertyInfoGrid.CustomEditorCollection = App.Context.CustomEditorCollection;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.SetBinding(UserControl.IsEnabledProperty, new System.Windows.Data.Binding("IsPropertiesEnabled") { Source = App.Context.Controls });
            PropertyInfoGrid.Focus();

            PropertyInfoGrid.EnableGrouping = false;
            PropertyInfoGrid.EnableGrouping = true;
            PropertyInfoGrid.EnableGrouping = false;

            PropertyInfoGrid.SelectedObject = filterParams;

            // Under PAM4 an FFEParams object has UseTDECQEqualizer forced to false, matching the
            // constructor hiding that property in that mode.
            if (PropertyInfoGrid.SelectedObject is FFEParams && App.Context.UserSettings.SignalCoding == SignalCodingEnum.PAM4)
            {
                (PropertyInfoGrid.SelectedObject as FFEParams).UseTDECQEqualizer = false;
            }
        }

        private void PropertyInfoGrid_ValueChanged(object sender, Syncfusion.Windows.PropertyGrid.ValueChangedEventArgs args)
        {
            // Compares text forms, with a null value read as empty, so re-entering the same
            // value raises no event.
            if ((args.NewValue == null ? "" : args.NewValue.ToString()).Equals(args.OldValue == null ? "" : args.OldValue.ToString()))
                return;

            // Edits whose property has no selected object are dropped without raising the event.
            if (args.Property.SelectedObject != null)
            {
                OnSignalPropertyValueChanged?.Invoke(PropertyInfoGrid, args);
            }
        }

        private void PropertyInfoGrid_AutoGeneratingPropertyGridItem(object sender, AutoGeneratingPropertyGridItemEventArgs e)
        {
            // Pure pass-through with the original sender and arguments.
            OnAutoGeneratingPropertyGridItem?.Invoke(sender, e);
        }
    }
}
