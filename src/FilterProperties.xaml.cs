/*
 * Hosts a property-grid window for one filter template's parameters and exposes the OK and
 * generate-taps actions as events. The constructor picks which of the two buttons is visible from
 * the passed parameters, and RefreshButtonsState repeats that choice from the template selected in
 * the main filters tree. Once loaded, the grid shows filterTemplate's parameters, its item
 * generation is forwarded to OnAutoGeneratingPropertyGridItem, and a handler is attached to the
 * shared checkbox editor. Closing the window points the main property grid back at the tree's
 * current selection and detaches that handler.
 */
using Fenlato.UIUtilities;
using DSOGen3.Sections;
using System;
using System.Linq;
using ML;
using Syncfusion.UI.Xaml.TreeView.Engine;
using Fenlato.DSO.DotNet.SystemFramework;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Windows.Threading;
using DSOGen3.CustomEditors;

using Syncfusion.Windows.PropertyGrid;


using System.Windows;
using System.Windows.Controls;
using DSOGen3.SParameters;


namespace DSOGen3
{
    /// <summary>
    /// Interaction logic for FilterProperties.xaml
    /// </summary>
    public partial class FilterProperties : MLChromelessWindow
    {
        public delegate void OnAutoGeneratingPropertyGridItemEventHandler(object sender, AutoGeneratingPropertyGridItemEventArgs e);

        /// <summary>
        /// Raised again for each item the embedded grid auto-generates, so owners can react to
        /// items without reaching into the grid; nothing happens when no one has subscribed.
        /// </summary>
        public event OnAutoGeneratingPropertyGridItemEventHandler OnAutoGeneratingPropertyGridItem;
        private PropertiesOpenMode openMode_;
        /// <summary>
        /// Only Add changes behaviour here: OK raises OnOkClick in Add mode and just closes the
        /// window in Edit mode.
        /// </summary>
        public PropertiesOpenMode OpenMode
        {
            get { return openMode_; }
            set { openMode_ = value; }
        }
        public enum ButtonClickContent
        {
            Apply,
            Ok
        }
        public enum PropertiesOpenMode
        {
            Edit, Add
        }
        /// <summary>
        /// Template whose FilterParameters the grid edits; it must be set by the time the window
        /// loads, because FilterProperties_Loaded reads it without a null check.
        /// </summary>
        public FiltersTemplate filterTemplate;


        /// <summary>
        /// FilterParams only decides which button is visible; what the grid shows comes from
        /// addedFT or from a filterTemplate assigned before the window loads.
        /// </summary>
        public FilterProperties(BaseFilterParams FilterParams, FiltersTemplate addedFT = null)
        {
            InitializeComponent();

            // Manual taps show OK and hide generate-taps, automatic taps do the reverse; for
            // parameter types other than FFEParams and DFEParams both buttons keep the visibility
            // they already had.
            if (FilterParams is FFEParams)
            {
                if ((FilterParams as FFEParams).ManualTaps == true)
                {
                    btnOk.Visibility = Visibility.Visible;
                    btnGenerateTaps.Visibility = Visibility.Collapsed;
                }
                else
                {
                    btnOk.Visibility = Visibility.Collapsed;
                    btnGenerateTaps.Visibility = Visibility.Visible;
                }
            }
            if (FilterParams is DFEParams)
            {
                if ((FilterParams as DFEParams).IsManual == true)
                {
                    btnOk.Visibility = Visibility.Visible;
                    btnGenerateTaps.Visibility = Visibility.Collapsed;
                }
                else
                {
                    btnOk.Visibility = Visibility.Collapsed;
                    btnGenerateTaps.Visibility = Visibility.Visible;
                }
            }
            DataContext = App.Context;
            // The generate-taps button binds to the window itself, while the rest of the window
            // binds to App.Context.
            btnGenerateTaps.DataContext = this;
            if (addedFT != null)
            {
                filterTemplate = addedFT; 
            }
            base.ChangeVisual(App.Context.UserSettings.Theme);
            Properties.ShowSearchBox = false;

            // Grid hooks wait for the inner grid to load and the selected object waits for the
            // window to load, instead of being set in the constructor.
            Properties.PropertyInfoGrid.Loaded += PropertyInfoGrid_Loaded;
            this.Loaded += FilterProperties_Loaded;
        }

        private void PropertyInfoGrid_Loaded(object sender, RoutedEventArgs e)
        {
            Properties.OnAutoGeneratingPropertyGridItem += Properties_OnAutoGeneratingPropertyGridItem;

            // Finds the app-wide checkbox editor registration; if none is registered, or its
            // editor is not an MLCheckboxEditor, no handler is attached.
            var chkBoxEditor = App.Context.CustomEditorCollection.Where(ed => ed.EditorType == typeof(MLCheckboxEditor)).FirstOrDefault();

            if (chkBoxEditor != null)
            {
                var ee = chkBoxEditor.Editor as MLCheckboxEditor;
                if (ee != null)
                {
                    ee.CheckBoxChecked += CheckboxEditor_CheckBoxChecked;
                }
            }
        }

        private void Properties_OnAutoGeneratingPropertyGridItem(object sender, AutoGeneratingPropertyGridItemEventArgs e)
        {
            OnAutoGeneratingPropertyGridItem?.Invoke(sender, e);
        }

        void FilterProperties_Loaded(object sender, RoutedEventArgs e)
        {
            Properties.PropertyInfoGrid.SelectedObject = this.filterTemplate.FilterParameters;
        }


        private void CheckboxEditor_CheckBoxChecked(Syncfusion.Windows.PropertyGrid.PropertyViewItem property, bool isChecked)
        {
        }
        public event RoutedEventHandler OnOkClick;
        public event RoutedEventHandler OnApplyClick;
        private void btnOk_OnClick(object sender, RoutedEventArgs e)
        {
            // Close is called before OnOkClick is raised, so Add-mode listeners run after the
            // window has been told to close.
            Close();
            if (OpenMode == PropertiesOpenMode.Add)
                OnOkClick?.Invoke(this, e);
        }

        /// <summary>
        /// Uses the template selected in the main filters tree rather than a passed object; the
        /// tree must have a TreeViewNode selected whose Content is a FiltersTemplate, otherwise the
        /// as-casts yield null and reading FilterParameters throws.
        /// </summary>
        public void RefreshButtonsState()
        {
            BaseFilterParams selectedFilterParams = ((MainController.GetManager().FiltersTemplateTreeView.tvFiltersTemplates.SelectedItem as TreeViewNode).Content as FiltersTemplate).FilterParameters;

            if (selectedFilterParams is FFEParams)
            {
                if ((selectedFilterParams as FFEParams).ManualTaps == true)
                {
                    btnOk.Visibility = Visibility.Visible;
                    btnGenerateTaps.Visibility = Visibility.Collapsed;
                }
                else
                {
                    btnOk.Visibility = Visibility.Collapsed;
                    btnGenerateTaps.Visibility = Visibility.Visible;
                }
            }
            if (selectedFilterParams is DFEParams)
            {
                if ((selectedFilterParams as DFEParams).IsManual == true)
                {
                    btnOk.Visibility = Visibility.Visible;
                    btnGenerateTaps.Visibility = Visibility.Collapsed;
                }
                else
                {
                    btnOk.Visibility = Visibility.Collapsed;
                    btnGenerateTaps.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Raises OnApplyClick and, unlike OK, leaves the window open.
        /// </summary>
        private void btnGenerateTaps_OnClick(object sender, RoutedEventArgs e)
        {
            OnApplyClick?.Invoke(this, e);
        }

        private void MLChromelessWindow_Closed(object sender, EventArgs e)
        {
            // The null-conditional steps leave the main grid with no selected object when nothing,
            // or something other than a FiltersTemplate, is selected.
            MainController.GetManager().PropertyGridObj.PropertyInfoGrid.SelectedObject = ((MainController.GetManager().FiltersTemplateTreeView.tvFiltersTemplates.SelectedItem as TreeViewNode)?.Content as FiltersTemplate)?.FilterParameters;
            // The shared checkbox editor outlives this window, so its handler is released here.
            if (App.Context.CustomEditorCollection.Where(ed => ed.EditorType == typeof(MLCheckboxEditor)).FirstOrDefault()?.Editor is MLCheckboxEditor ee)
                ee.CheckBoxChecked -= CheckboxEditor_CheckBoxChecked;
        }
    }
}
