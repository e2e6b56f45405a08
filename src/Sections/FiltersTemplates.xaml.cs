/*
 * Shows a tree of filter templates, where each node wraps a FiltersTemplate whose children are
 * further templates, and lets the user add, re-prepare, remove and save them. Adding starts in
 * OpenFilterProperties, which builds a pending template in the shared filterTemplateToBeAdded
 * field and shows a FilterProperties dialog modally. The dialog's OK handler then calls AddFilter,
 * which prepares the template on a worker, attaches it under the selected node, applies it to that
 * node's signal and rebuilds the tree. PrepareFilterTree re-prepares a node and pushes its
 * filtered output down its subtree, reporting each result through OnParamsChanged. Opening and
 * removing nodes are only raised as events for the owner, while selection changes drive the shared
 * property grid, the pending field and the active graph.
 */
using Fenlato.DSO.DotNet.SystemFramework;
using Syncfusion.SfSkinManager;
using Syncfusion.UI.Xaml.TreeView;
using Syncfusion.UI.Xaml.TreeView.Engine;
using Syncfusion.Windows.PropertyGrid;
using ML;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using DSOGen3.Sections;
using DragEventArgs = System.Windows.DragEventArgs;

namespace DSOGen3.Sections
{
    /// <summary>
    /// Interaction logic for FiltersTemplates.xaml
    /// </summary>
    public partial class FiltersTemplates : UserControl, IMLVisual, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised on a double-tap with the tapped template; the subscriber decides what opening a
        /// node means.
        /// </summary>
        public delegate void OnNodeOpenRequested(FiltersTemplate filtersTemplate);
        public event OnNodeOpenRequested onRequestOpenNode;

        /// <summary>
        /// Raised from the context menu or the Delete key with the template to remove; this control
        /// does not detach it from the model itself, it only moves the selection and property grid
        /// to the parent.
        /// </summary>
        public delegate void OnNodeRemoveRequested(FiltersTemplate filtersTemplate);
        public event OnNodeRemoveRequested onRequestRemoveNode;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invoked by PrepareFilterTree once per prepared node, with the signal that node's filter
        /// produced, so listeners can update per node.
        /// </summary>
        public Action<FiltersTemplate, SignalData> OnParamsChanged;

        FiltersTemplate originalFilterTemplate = null;

        /// <summary>
        /// Set in UserControl_Loaded; the selection, removal and device-ready handlers read it.
        /// </summary>
        MainController mainController;
        public FiltersTemplates()
        {
            InitializeComponent();
            // Subscribed in the constructor, so the tree is rebuilt every time the device reports
            // a status of ready.
            App.Context.OnDeviceStatusChanged += Context_OnDeviceStatusChanged;  
        }

        /// <summary>
        /// Both IMLVisual members have empty bodies, so theme switches leave this control
        /// unchanged.
        /// </summary>
        public void ChangeVisual(ML.MLThemes.Themes visualStyle) { }
        public void ChangeVisual(DependencyObject obj, string resourcePath) { }

        /// <summary>
        /// Pending template shared by the add flow. OpenFilterProperties sets it to a newly built
        /// template, and a selection change sets it to the selected node's template. AddFilter adds
        /// this object when it is set instead of building one, and the dialog handlers read,
        /// prepare and watch it.
        /// </summary>
        FiltersTemplate filterTemplateToBeAdded = null;

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Enabling the control and showing its menu follow the same
            // IsFiltersTemplateTreeViewEnabled flag, so turning the tree off also hides the menu.
            SetBinding(IsEnabledProperty, new Binding("IsFiltersTemplateTreeViewEnabled") { Source = App.Context.Controls });
            mainController = MainController.GetManager();
            cnt_Menu.SetBinding(VisibilityProperty, new Binding("IsFiltersTemplateTreeViewEnabled") { Source = App.Context.Controls, Converter = new BooleanToVisibilityConverter() });
        }

        public async Task AddFilter(Filter f, BaseFilterParams filterParams = null)
        {
            // With nothing selected there is no parent to add under, so the call returns without
            // adding or rebuilding.
            if (tvFiltersTemplates.SelectedItem == null) return;
            // The selection is read here, before the worker starts, because WPF controls belong to
            // the UI thread.
            object content = (tvFiltersTemplates.SelectedItem as TreeViewNode).Content;
            await Task.Run(() =>
            {
                var parent = content as FiltersTemplate;
                // The root's position in App.Context.FiltersTemplates selects the per-root
                // configuration used for default parameters; for example, a node under the second
                // root gives rootIndex 1.
                int rootIndex = App.Context.FiltersTemplates.ToList().IndexOf(parent.FindRootTemplate());
                // Parameters passed in, such as the dialog's edited ones on OK, take precedence
                // over freshly created defaults.
                var newParams = filterParams == null ? BaseFilterParams.CreateInstance(f, App.Context.DSODevice.ConfigurationData, rootIndex) : filterParams;
                // When the dialog path has set filterTemplateToBeAdded, that same object is
                // attached; otherwise a new template with a fresh GUID id is built.
                var newFT = filterTemplateToBeAdded == null ? new FiltersTemplate(f, newParams, Guid.NewGuid().ToString()) : filterTemplateToBeAdded;
                // ApplyChanges is sent to the UI thread through the dispatcher, while the
                // preparation below stays on the worker.
                Application.Current.Dispatcher.Invoke(new Action(delegate ()
                {
                    newFT.FilterParameters.ApplyChanges();
                }));

                if (newFT.NeedsPrepare)
                {
                    SignalData signalData = null;
                    // Some filters can only be prepared against the signal at the parent node;
                    // without it the add stops with a message and nothing is attached.
                    if (newFT.NeedsSignalToPrepare)
                    {
                        signalData = App.Context.LatestSignal.FindById(parent.Id);
                        if (signalData == null)
                        {
                            this.Dispatcher.Invoke(new Action(delegate ()
                            {
                                MLMsgBox.Show("Please make sure to the correct Signal!");
                            }));
                            return;
                        }
                    }
                    try
                    {
                        // A failing Prepare also returns before AddChild, so the template is not
                        // attached and the tree is still rebuilt afterwards from the unchanged
                        // model.
                        newFT.Prepare(signalData);    
                    }
                    catch (Exception e)
                    {
                        this.Dispatcher.Invoke(new Action(delegate ()
                        {
                             
                             MLMsgBox.Show("Filter Failed", e.Message);
                        }));
                        return;
                    }
                  
                }
                // Attached only after preparation passed; applying the filter below is skipped
                // when no signal has been captured or the parent has no signal data.
                parent.AddChild(newFT);
                if (App.Context.LatestSignal != null)
                {
                    SignalData signalData = App.Context.LatestSignal.FindById(parent.Id);
                    if (signalData != null)
                    {
                        // Applies only this new filter to the parent's signal, not the rest of the
                        // subtree; the warning follows when the filter reports that noise
                        // preservation did not take effect.
                        App.Context.DSODevice.ProcessingEngine.ApplySingleFilter(newFT, signalData);
                        if (!newFT.FilterParameters.preserveNoiseSuccessful())
                        {
                            this.Dispatcher.Invoke(new Action(delegate ()
                            {
                                MLMsgBox.Show("Filter Warning", "Preserve Noise isn't active");
                            }));
                        }
                    }
                }
            });
            
            // After the worker finishes, the tree is rebuilt from the model so the new child gets
            // a node; every node object is replaced, so callers must look nodes up again by
            // template id.
            FillTree(App.Context.FiltersTemplates);
            tvFiltersTemplates.ExpandAll();
        }

        /// <summary>
        /// Clears and rebuilds all nodes from the given roots; null entries are skipped, so the
        /// tree can show fewer roots than the collection holds.
        /// </summary>
        public void FillTree(ObservableCollection<FiltersTemplate> templates)
        {
            tvFiltersTemplates.Nodes.Clear();
            for (int i=0; i < templates.Count; i++)
            if (templates[i] != null)
            {
                    FillTree(templates[i]);
            }
        }
        /// <summary>
        /// Creates one node per template and recurses depth-first over Children, so the node tree
        /// mirrors the template tree; a null parent makes the node a root.
        /// </summary>
        public void FillTree(FiltersTemplate template, TreeViewNode parent = null)
        {
            TreeViewNode node;
            if (parent == null)
            {
                node = new TreeViewNode { Content = template };
                tvFiltersTemplates.Nodes.Add(node);
            }
            else
            {
                node = new TreeViewNode { Content = template };
                parent.ChildNodes.Add(node);
            }
            foreach (var child in template.Children)
                FillTree(child as FiltersTemplate, node);

        }

        /// <summary>
        /// Re-prepares the selected template and its subtree against the signal its parent
        /// produced, which is the input this node's filter works on.
        /// </summary>
        public void PrepareFilters()
        {
            FiltersTemplate selectedTemplate = null;
            // SelectedItem may hold either a TreeViewNode or a FiltersTemplate, so both forms are
            // unwrapped.
            if (tvFiltersTemplates.SelectedItem is TreeViewNode)
                selectedTemplate = (tvFiltersTemplates.SelectedItem as TreeViewNode).Content as FiltersTemplate;
            else if (tvFiltersTemplates.SelectedItem is FiltersTemplate)
                selectedTemplate = tvFiltersTemplates.SelectedItem as FiltersTemplate;


            // The selected node's own signal carries its input as ParentSignalData; with no
            // captured signal, null is passed and only this node is prepared.
            PrepareFilterTree(selectedTemplate, App.Context.LatestSignal == null ? null : App.Context.LatestSignal.FindById(selectedTemplate.Id).ParentSignalData);
        }

        /// <summary>
        /// Each child is prepared and applied to its parent's filtered output, so a change at one
        /// node flows down the whole subtree. When signalData is null, only this node is prepared and the
        /// children are left untouched.
        /// </summary>
        public void PrepareFilterTree(FiltersTemplate template, SignalData signalData, bool forceIsDirty = false)
        {
            // forceIsDirty marks the parameters dirty before Prepare and is passed down unchanged,
            // so the whole subtree gets the same treatment.
            if (forceIsDirty) template.FilterParameters.SetDirty();
            template.Prepare(signalData);
            template.SetIsAligned(false);
            if (signalData != null)
            {
                // This node's filtered output becomes the input of each child in the recursion
                // below, so a call on a root walks its subtree depth-first, parent before
                // children.
                var filteredSignal = App.Context.DSODevice.ProcessingEngine.ApplySingleFilter(template, signalData);

                if (!template.FilterParameters.preserveNoiseSuccessful())
                {
                    this.Dispatcher.Invoke(new Action(delegate ()
                    {
                        MLMsgBox.Show("Filter Warning", "Preserve Noise isn't active");
                    }));
                }
                OnParamsChanged?.Invoke(template, filteredSignal);
                foreach (var child in template.Children)
                    PrepareFilterTree(child as FiltersTemplate, filteredSignal, forceIsDirty);
            }
        }

        /// <summary>
        /// The dialog opened by the latest OpenFilterProperties call; the button-visibility
        /// handlers and the CTLE grid refresh reach it through this field.
        /// </summary>
        public FilterProperties displayedFilterProperties;

        /// <summary>
        /// Builds a pending template for the chosen filter under the selected node, or under the
        /// first root, and checks that it can be created and prepared. It then shows the
        /// FilterProperties dialog modally; nothing is added to the tree until the dialog's OK
        /// handler calls AddFilter.
        /// </summary>
        public void OpenFilterProperties(Filter filter, FilterProperties.PropertiesOpenMode Mode = FilterProperties.PropertiesOpenMode.Add)
        {
            FiltersTemplate filtersTemplate ;
            if (tvFiltersTemplates.SelectedItem == null)
            {
                // With no selection, the filter goes under the first root, which becomes the
                // selection that Apply and OK add under. With an empty tree, nothing is added.
                if (tvFiltersTemplates.Nodes.Count == 0) { MLMsgBox.Show("Failed to add requested filter."); return; }
                tvFiltersTemplates.SelectedItem = tvFiltersTemplates.Nodes[0];
                filtersTemplate = (tvFiltersTemplates.Nodes[0] as TreeViewNode).Content as FiltersTemplate;
            }
            else
            {
                 filtersTemplate = (tvFiltersTemplates.SelectedItem as TreeViewNode).Content as FiltersTemplate;
            }

            // index is the root's position, used both for the SIRC validity check and for the
            // default parameters; for example, a selection under the first root checks
            // SircValid[0].
            int index = (App.Context.FiltersTemplates.ToList().IndexOf(filtersTemplate.FindRootTemplate()));
            if (filter == Filter.SIRC && !App.Context.DSODevice.ConfigurationData.SircValid[index]) { MLMsgBox.Show("Could not add the SIRC filter. SIRC data are invalid"); return; }
            BaseFilterParams filterParams = BaseFilterParams.CreateInstance(filter, App.Context.DSODevice.ConfigurationData, index);
            try
            {
                // Creating the template can throw; the message is shown and no dialog opens.
                filterTemplateToBeAdded = new FiltersTemplate(filter, filterParams, Guid.NewGuid().ToString());

            }
            catch (Exception ex)
            {
                MLMsgBox.Show(ex.Message);
                return;
            }
            
            // Both handlers switch the dialog's Generate Taps and OK buttons as the pending
            // template or its parameters change.
            filterTemplateToBeAdded.PropertyChanged += FilterTemplateToBeAdded_PropertyChanged;
            filterTemplateToBeAdded.FilterParameters.PropertyChanged += FilterParameters_PropertyChanged;
            // A filter that needs a signal to prepare requires a captured signal that still
            // matches the applied settings; otherwise the dialog is not shown.
            if (filterTemplateToBeAdded.NeedsSignalToPrepare)
            {
                if(App.Context.LatestSignal == null)
                {
                    MLMsgBox.Show("There's no signal! please make sure to capture a signal first");
                    return;
                }
                if (App.Context.IsLatestSignalDirty)
                {
                    MLMsgBox.Show("The capture signal doesn't match the applied settings! please make sure to capture a signal first");
                    return;
                }
            }
            displayedFilterProperties = new FilterProperties(filterParams, filterTemplateToBeAdded);
            displayedFilterProperties.Name = "WinFilterProperties";
            displayedFilterProperties.Owner = Application.Current.MainWindow;
            displayedFilterProperties.OpenMode = Mode;
            displayedFilterProperties.OnOkClick += FilterProperties_OnOkClick;
            displayedFilterProperties.OnApplyClick += FilterProperties_OnApplyClick;

            // The new parameters take the color of the parameters shown in the main property grid;
            // with nothing shown, they get black in the dark theme and white in any other.
            if(MainController.GetManager().PropertyGridObj.PropertyInfoGrid.SelectedObject !=null)
                filterParams.Color = (MainController.GetManager().PropertyGridObj.PropertyInfoGrid.SelectedObject as BaseFilterParams).Color;
            else
                filterParams.Color = App.Context.UserSettings.Theme == ML.MLThemes.Themes.Dark ? Brushes.Black : Brushes.White;
            filterParams.isValid();

            //Setting the PropertyGrid
            displayedFilterProperties.Properties.OnAutoGeneratingPropertyGridItem += Properties_OnAutoGeneratingPropertyGridItem;
            displayedFilterProperties.Properties.filterParams = filterParams;
            // The auto-generation hook hides the manual CTLE fields for other CTLE types, and this
            // PropertyChanged hook rebuilds the grid when the CTLE type changes, so those fields
            // appear or disappear.
            displayedFilterProperties.Properties.filterParams.PropertyChanged += FilterParams_PropertyChanged;
            // The main property grid also shows the parameters being edited while the dialog is
            // open.
            MainController.GetManager().PropertyGridObj.PropertyInfoGrid.SelectedObject = filterParams;



            // ShowDialog blocks until the dialog closes; Apply and OK run during that time through
            // the handlers subscribed above.
            displayedFilterProperties.ShowDialog();

        }

        /// <summary>
        /// Cancelling a generated item hides it, so the five CTLE gain, pole and zero fields and
        /// Amplifier appear only when the CTLE type is Manual73GBd.
        /// </summary>
        private void Properties_OnAutoGeneratingPropertyGridItem(object sender, AutoGeneratingPropertyGridItemEventArgs e)
        {
            var type = ((sender as MLPropertyGrid).SelectedObject).GetType();
            PropertyItem origin = e.OriginalSource as PropertyItem;
            if ((type == typeof(CtleParams)))
            {
                var ctleType = (((sender as MLPropertyGrid).SelectedObject) as CtleParams).Type;
                switch (origin.Name)
                {
                    case "CtleGain2":
                    case "CtleZero1":
                    case "CtlePole1":
                    case "CtleZero2":
                    case "CtlePole2":
                    case "Amplifier":
                        e.Cancel = !(ctleType == CtleType.Manual73GBd);
                        break;
                }
            }
        }

        private void FilterParams_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change of CTLE type rebuilds the dialog's grid, which makes the auto-generation
            // hook decide again which manual fields are shown.
            if (sender.GetType() == typeof(CtleParams) && e.PropertyName =="Type")
            {
                (displayedFilterProperties.Properties.PropertyInfoGrid as PropertyGrid).RefreshPropertygrid();
            }
        }

        /// <summary>
        /// Only the FFE tap-related properties and the DFE IsManual flag affect the buttons; other
        /// properties and other filter types leave them alone.
        /// </summary>
        private void FilterParameters_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (filterTemplateToBeAdded.FilterType)
			{
				case Filter.FFE:
					switch (e.PropertyName)
					{
						case "NumberOfTapsPerBit":
						case "PtbResolution":
						case "PNQDoubled":
						case "UseTDECQEqualizer":
						case "ShouldOptimizeTaps":
						case "ManualTaps":
							NumberOfTapsUpdated();
							break;
						default:
							break;
					}
					break;

				case Filter.DFE:
					if (e.PropertyName.Equals("IsManual"))
						NumberOfTapsUpdated();
					break;
			}
		}

        /// <summary>
        /// Manual taps need no generation, so OK is shown and Generate Taps hidden. Automatic taps
        /// reverse this, so OK stays hidden until something makes it visible again, such as
        /// NeedsPrepare turning false.
        /// </summary>
        public void NumberOfTapsUpdated()
        {
            if (filterTemplateToBeAdded.FilterType == Filter.FFE)
            {
                if ((filterTemplateToBeAdded.FilterParameters as FFEParams).ManualTaps)
                {
                    displayedFilterProperties.btnGenerateTaps.Visibility = Visibility.Hidden;
                    displayedFilterProperties.btnOk.Visibility = Visibility.Visible;
                }
                else
                {
                    displayedFilterProperties.btnGenerateTaps.Visibility = Visibility.Visible;
                    displayedFilterProperties.btnOk.Visibility = Visibility.Hidden;
                }

            }
            if (filterTemplateToBeAdded.FilterType == Filter.DFE)
            {
                if ((filterTemplateToBeAdded.FilterParameters as DFEParams).IsManual)
                {
                    displayedFilterProperties.btnGenerateTaps.Visibility = Visibility.Hidden;
                    displayedFilterProperties.btnOk.Visibility = Visibility.Visible;
                }
                else
                {
                    displayedFilterProperties.btnGenerateTaps.Visibility = Visibility.Visible;
                    displayedFilterProperties.btnOk.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// The button change is run through Dispatcher.Invoke because NeedsPrepare can change while
        /// Prepare runs on the Task.Run worker in the Apply handler.
        /// </summary>
        private void FilterTemplateToBeAdded_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Dispatcher.Invoke(new Action(delegate ()
            {
                // NeedsPrepare true shows Generate Taps and hides OK; false does the opposite.
                if (e.PropertyName == "NeedsPrepare")
                {
                    if (filterTemplateToBeAdded.NeedsPrepare)
                    {
                        displayedFilterProperties.btnGenerateTaps.Visibility = Visibility.Visible;
                        displayedFilterProperties.btnOk.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        displayedFilterProperties.btnGenerateTaps.Visibility = Visibility.Hidden;
                        displayedFilterProperties.btnOk.Visibility = Visibility.Visible;
                    }
                }
            }));
        }

        /// <summary>
        /// Prepares the pending template against the selected node's signal without adding it to
        /// the tree, and then lets UpdateTaps refresh the taps while the dialog stays open.
        /// </summary>
        private async void FilterProperties_OnApplyClick(object sender, RoutedEventArgs e)
        {

            LoadingPanel.LoadingText = "";
            var lpProps = new LoadingPanelProperties();
            lpProps.BitmapWidth = 110;
            lpProps.BitmapHeight = 90;
            lpProps.BackgroundOpacity = 0.5;
            lpProps.BackgroundBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF393735"));
            lpProps.TextBrush = App.Context.UserSettings.Theme == MLThemes.Themes.Light ? Brushes.Black : Brushes.White;
            lpProps.TextSize = 20;
            // The loading panel covers the dialog's own grid rather than the main window.
            LoadingPanel.ShowLoadingPanel((sender as FilterProperties).MainContextGrid, lpProps);

            FiltersTemplate filtersTemplate = (tvFiltersTemplates.SelectedItem as TreeViewNode).Content as FiltersTemplate;
            // The selected node's own signal is the input the pending filter will receive as that
            // node's child.
            SignalData parentSignal = App.Context.LatestSignal.FindById(filtersTemplate.Id);

            // Edits are applied on the UI thread before the worker starts preparing.
            filterTemplateToBeAdded.FilterParameters.ApplyChanges();
            try
            {
                await Task.Run(() =>
                {
                    // Prepare runs on a worker so the dialog and its loading panel stay
                    // responsive; UpdateTaps runs after the await, back on the UI thread.
                    filterTemplateToBeAdded.Prepare(parentSignal);
                });
                filterTemplateToBeAdded.UpdateTaps();
            }
            catch (Exception ex)
            {
                MLMsgBox.Show("Filter Failed", ex.Message);
            }

            // Reached both after success and after a caught Prepare failure, so in either case the
            // panel is removed.
            LoadingPanel.HideLoadingPanel((sender as FilterProperties).MainContextGrid);
        }

        /// <summary>
        /// Commits the dialog's parameters to the pending template, adds it under the selection
        /// through AddFilter, and then selects the new node.
        /// </summary>
        private async void FilterProperties_OnOkClick(object sender, RoutedEventArgs e)
        {
            // Mouse capture on every graph is released while the add runs and enabled again at the
            // end.
            foreach (Graph graph in MainController.GetMainController.GraphDictObj.Values)
            {
                graph.ReleaseMouseCapture();
            }
            this.Dispatcher.Invoke(new Action(delegate ()
            {
                // Unlike the Apply handler, this panel covers the main window's content, because
                // the tree and graphs change during the add.
                LoadingPanel.LoadingText = "";
                var lpProps = new LoadingPanelProperties();
                lpProps.BitmapWidth = 130;
                lpProps.BitmapHeight = 100;
                lpProps.BackgroundOpacity = 0.1;
                lpProps.BackgroundBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF393735"));
                lpProps.TextBrush = App.Context.UserSettings.Theme == MLThemes.Themes.Light ? Brushes.Black : Brushes.White;
                lpProps.TextSize = 20;
                LoadingPanel.ShowLoadingPanel((Application.Current.MainWindow as MainWindow).MainContext, lpProps);
            } ), DispatcherPriority.Background);

            // The dialog's edited parameters replace the template's own and are also passed to
            // AddFilter, so they are used instead of fresh defaults.
            filterTemplateToBeAdded.FilterParameters = (sender as FilterProperties).Properties.filterParams;
            await AddFilter(filterTemplateToBeAdded.FilterType, filterTemplateToBeAdded.FilterParameters);

            // The main property grid is switched to the committed parameters.
            MainController.GetManager().PropertyGridObj.PropertyInfoGrid.SelectedObject = (sender as FilterProperties).Properties.filterParams;
            // FillTree replaced the nodes, so the selection is the new node that holds the added
            // template; it is null when the filter was not added.
            MainController.GetManager().FiltersTemplateTreeView.tvFiltersTemplates.SelectedItem = tvFiltersTemplates.FindByFilterTemplateID((sender as FilterProperties).filterTemplate.Id);
            this.Dispatcher.Invoke(new Action(delegate ()
            {
             
                LoadingPanel.HideLoadingPanel((Application.Current.MainWindow as MainWindow).MainContext);
                    
            }), DispatcherPriority.Background);

            foreach (Graph graph in MainController.GetMainController.GraphDictObj.Values)
            {
                graph.EnableMouseCapture();
            }
        }

        /// <summary>
        /// A ready status binds the Remove menu item to FTRemoveOptionVisible, rebuilds the tree
        /// from the processing engine's templates, selects the first root and shows its parameters;
        /// a not-ready status changes nothing.
        /// </summary>
        private void Context_OnDeviceStatusChanged(bool ready)
        {
            if (ready)
            {
                miRemoveFT.SetBinding(MenuItem.VisibilityProperty, new Binding("FTRemoveOptionVisible") { Source = App.Context.Controls, Converter = App.Context.VisibilityToCollapsedConverter });
                FillTree(App.Context.DSODevice.ProcessingEngine.FiltersTemplates);
                tvFiltersTemplates.SelectedItem = tvFiltersTemplates.Nodes[0];
                mainController.PropertyGridObj.PropertyInfoGrid.SelectedObject = ((tvFiltersTemplates.SelectedItem as TreeViewNode).Content as FiltersTemplate).FilterParameters;
            }
        }

        #region ContextMenu events
        private void AddFilter_Click(object sender, RoutedEventArgs e)
        {
            // The item sits in a submenu, so two Parent steps lead to the ContextMenu, whose
            // placement target's DataContext is the clicked node; it becomes the selection before
            // the dialog opens, and the item's Tag holds the Filter value.
            tvFiltersTemplates.SelectedItem = ((((sender as MenuItem).Parent as MenuItem).Parent as ContextMenu).PlacementTarget as TreeViewItem).DataContext;
            OpenFilterProperties((Filter)(sender as MenuItem).Tag);
        }

        /// <summary>
        /// Selects the right-clicked node, asks the owner to remove it, then selects its parent and
        /// shows the parent's parameters.
        /// </summary>
        private void RemoveFilter_Click(object sender, RoutedEventArgs e)
        {
            tvFiltersTemplates.SelectedItem = (((sender as MenuItem).Parent as ContextMenu).PlacementTarget as TreeViewItem).DataContext;
            var filtersNode = ((tvFiltersTemplates.SelectedItem as TreeViewNode).Content as FiltersTemplate);
            // The parent is read before the event is raised, since the handler may detach this
            // node.
            TreeViewNode parent = (tvFiltersTemplates.SelectedItem as TreeViewNode).ParentNode;

            onRequestRemoveNode?.Invoke(filtersNode);
            
            tvFiltersTemplates.SelectedItem = parent;
            mainController.PropertyGridObj.PropertyInfoGrid.SelectedObject = (parent.Content as FiltersTemplate).FilterParameters;
            
        }

        private void ShowFilterProperties_Click(object sender, RoutedEventArgs e)
        {

        }
        #endregion

        private void tvFiltersTemplates_ItemDoubleTapped(object sender, ItemDoubleTappedEventArgs e)
        {
            // The tapped node's template is sent to subscribers.
            FiltersTemplate filtersTemplate = e.Node.Content as FiltersTemplate;
            onRequestOpenNode?.Invoke(filtersTemplate);

        }

        /// <summary>
        /// Handles only drops that carry an MLDragObject of type Filter; the target node becomes
        /// the selection, so the new filter is offered as its child.
        /// </summary>
        private void tvFiltersTemplates_ItemDropping(object sender, TreeViewItemDroppingEventArgs e)
        {
            MLDragObject draggedObj = e.Data.GetData("MLDragObject") as MLDragObject;
            if ((draggedObj != null) && (draggedObj.DraggedDataType == MlDraggedDataType.Filter))
            {
                this.tvFiltersTemplates.SelectedItem = e.TargetNode;
                OpenFilterProperties((Filter)(draggedObj.DraggedData), FilterProperties.PropertiesOpenMode.Add);
            }
        }

        /// <summary>
        /// Each selection change allows Remove only for non-root nodes, shows the node's
        /// parameters, points filterTemplateToBeAdded at the node's template and activates the
        /// graph whose id matches the template.
        /// </summary>
        private void tvFiltersTemplates_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            var node = (tvFiltersTemplates.SelectedItem as TreeViewNode).Content as FiltersTemplate;
            
            if (node.Parent == null) App.Context.Controls.FTRemoveOptionVisible = false;
            else App.Context.Controls.FTRemoveOptionVisible = true;
            mainController.PropertyGridObj.PropertyInfoGrid.SelectedObject = node.FilterParameters;
            filterTemplateToBeAdded = node;
            UIHelpers.SetActiveGraph(mainController.GraphDictObj, ((tvFiltersTemplates.SelectedItem as TreeViewNode).Content as FiltersTemplate).Id);
        }

        /// <summary>
        /// Only the Delete key on a selected non-root node asks for confirmation; roots, other keys
        /// and no selection leave res at No, so nothing is removed.
        /// </summary>
        private void tvFiltersTemplates_KeyDown(object sender, KeyEventArgs e)
        {
            MessageBoxResult res = MessageBoxResult.No;
            if(tvFiltersTemplates.SelectedItem != null)
            {
                if (((tvFiltersTemplates.SelectedItem as TreeViewNode).Content as FiltersTemplate).Parent != null)
                {
                    if (e.Key == Key.Delete)
                    {
                        res = MLMsgBox.Show("Removing a Filter", "Are you sure you want to remove the selected filter?", MessageBoxButton.YesNo, ML.MessageBoxImage.Question);
                    }
                }
            }
                
            if (res == MessageBoxResult.Yes) 
            {
                // The parent is read before the removal event; unlike the menu path, only the
                // property grid moves to the parent, not the tree selection.
                TreeViewNode parent = (tvFiltersTemplates.SelectedItem as TreeViewNode).ParentNode;
                onRequestRemoveNode?.Invoke((tvFiltersTemplates.SelectedItem as TreeViewNode).Content as FiltersTemplate);
                mainController.PropertyGridObj.PropertyInfoGrid.SelectedObject = ((parent.Content as FiltersTemplate).FilterParameters);

            }
        }

        /// <summary>
        /// Decides which context menu items appear for the node under the pointer; a click on empty
        /// space leaves the items as they were.
        /// </summary>
        private void tvFiltersTemplates_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            Point pos = e.GetPosition(tvFiltersTemplates);
            TreeViewNode node = tvFiltersTemplates.GetNodeAt(pos);
            if (node == null) return;
            FiltersTemplate ft = node.Content as FiltersTemplate;
            // Root templates have no parent and cannot be removed, so Remove is hidden for them.
            if (ft.Parent == null) App.Context.Controls.FTRemoveOptionVisible = false;
            else App.Context.Controls.FTRemoveOptionVisible = true;

            //MenuItem save data button, offered only when this node has signal data to save
            miSaveData.Visibility = (App.Context.LatestSignal?.FindById(ft.Id) != null && !App.Context.DSODevice.ConfigurationData.IsSimulating) ? Visibility.Visible : Visibility.Collapsed;

            //MenuItem save S21 button
            if (App.Context.LatestSignal == null)
            {
                // Without a captured signal there is no S21 data to save.
                miSaveS21.Visibility = Visibility.Collapsed;
            }
            else
            {
                var signal = App.Context.LatestSignal.FindById(ft.Id);
                // Save S21 appears only when this node's signal exists and carries S21 data.
                miSaveS21.Visibility = signal?.s21Data != null ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Saves the node's signal to a simulation file, passing the template's FullPathName and
        /// the root's index in the processing engine's list.
        /// </summary>
        private void savedata_Click(object sender, RoutedEventArgs e)
        {
            tvFiltersTemplates.SelectedItem = (((sender as MenuItem).Parent as ContextMenu).PlacementTarget as TreeViewItem).DataContext;
            FiltersTemplate filtersTemplate = (tvFiltersTemplates.SelectedItem as TreeViewNode).Content as FiltersTemplate;

            SignalData parentSignal = App.Context.LatestSignal.FindById(filtersTemplate.Id);
            // The index is looked up in the processing engine's list, which is the list the tree
            // was last filled from when the device became ready.
            int index = App.Context.DSODevice.ProcessingEngine.FiltersTemplates.IndexOf(filtersTemplate.FindRootTemplate());
            Common.SaveSimulationFile(filtersTemplate.FullPathName, parentSignal, index, false);
        }

        /// <summary>
        /// Writes the native S21 data of the right-clicked node's signal; the menu item is shown
        /// only when that data exists.
        /// </summary>
        private void saveSParam_Click(object sender, RoutedEventArgs e)
        {
            tvFiltersTemplates.SelectedItem = (((sender as MenuItem).Parent as ContextMenu).PlacementTarget as TreeViewItem).DataContext;
            FiltersTemplate filtersTemplate = (tvFiltersTemplates.SelectedItem as TreeViewNode).Content as FiltersTemplate;

            SignalData parentSignal = App.Context.LatestSignal.FindById(filtersTemplate.Id);
            Common.SaveS21(parentSignal.GetNativeS21Data());
        }
    }
}
