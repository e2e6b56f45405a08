/*
 * Lets the user pick which signals, shown as a tree of filters templates, a single measurement
 * applies to. The tree is built from the processing engine's templates, leaving out channels of
 * the wrong kind for the measurement, and nodes whose Id is already stored for it in
 * App.Context.SelectedMeasurements are marked selected. Tree selection changes and per-node
 * checkbox clicks both go through UpdateItemsLists. That method records Ids in AddedMeasurements
 * and RemovedMeasurements relative to the stored list without editing the list itself. Done sets
 * the hosting window's DialogResult, and removes the measurement's stored entry when nothing is
 * selected.
 */
using ML;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.TreeView;
using Syncfusion.UI.Xaml.TreeView.Engine;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Fenlato.DSO.DotNet.SystemFramework;
using Fenlato.DSP.DotNet;
using System.Collections.ObjectModel;
using DSOGen3.Sections;

namespace DSOGen3.UserControls.MeasurementSignalSelection
{
    /// <summary>
    /// Interaction logic for MeasurementSignalSelector.xaml
    /// </summary>
    public partial class MeasurementSignalSelector : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        MainController MC;
        private MeasurementItemUI selectedMeasurement;
        public List<string> MeasurementsSignals = App.Context.SelectedSignalsForMeasurements; //List of signals that measurements depend on
        /// <summary>
        /// Ids newly chosen that are not yet stored for the measurement; RemovedMeasurements holds
        /// stored Ids that were deselected.
        /// </summary>
        public List<string> AddedMeasurements = new List<string>();
        public List<string> RemovedMeasurements = new List<string>();
        private Visibility _emptyTreeViewMessageVisibility = Visibility.Hidden;
        public Visibility EmptyTreeViewMessageVisibility { get { return _emptyTreeViewMessageVisibility; } set { _emptyTreeViewMessageVisibility = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EmptyTreeViewMessageVisibility))); } }

        /// <summary>
        /// Which kind of channel the measurement accepts; FillTree uses it to leave out top-level
        /// templates on the other kind of channel.
        /// </summary>
        enum MeasurementType
        {
            Both =0 ,
            ElectricalOnly = 1,
            OpticalOnly = 2,
        }
        private MeasurementType type;
        /// <summary>
        /// Set on every Done click, including the one that ends with DialogResult false.
        /// </summary>
        public bool DonePressed;
        public MeasurementSignalSelector(MeasurementItemUI measurement)
        {
            InitializeComponent();
            DataContext = this;
            MC = MainController.GetManager();
            selectedMeasurement= measurement;
            // The optical-only list is checked first, so a measurement in both lists is treated as
            // OpticalOnly.
            type = App.Context.OpticalOnlyMeasurementsList.Contains(measurement) ? MeasurementType.OpticalOnly : App.Context.ElectricalOnlyMeasurementsList.Contains(measurement) ? MeasurementType.ElectricalOnly : MeasurementType.Both;
            // Guarantees a key for the measurement, so the indexer lookups in FillTree and
            // UpdateItemsLists find an entry.
            if (!App.Context.SelectedMeasurements.ContainsKey(selectedMeasurement))
            {
                App.Context.SelectedMeasurements.Add(selectedMeasurement, new List<SignalMeasurement>());
            }
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The tree must be filled before HighlightSelectedSignals, which finds nodes by
            // searching the built tree.
            FillTree(App.Context.DSODevice.ProcessingEngine.FiltersTemplates.ToArray());
            tvFiltersTemplates.ExpandAll();
            HighlightSelectedSignals();
        }
       public void FillTree(FiltersTemplate[] templates)
        {
            tvFiltersTemplates.Nodes.Clear();
            for (int i = 0; i < templates.Length; i++)
            {
                // IsOptical is indexed by the template's position, so the templates array and
                // IsOptical must be aligned by channel; e.g. for an OpticalOnly measurement,
                // template i is skipped when IsOptical[i] is false. Only top-level templates are
                // filtered; children follow their parent.
                bool electricalOnly = type == MeasurementType.ElectricalOnly && App.Context.DSODevice.ConfigurationData.IsOptical[i];
                bool opticalOnly = type == MeasurementType.OpticalOnly && !App.Context.DSODevice.ConfigurationData.IsOptical[i];
                if (templates[i] != null && !(opticalOnly || electricalOnly))
                {
                    bool selected = App.Context.SelectedMeasurements[selectedMeasurement].Where(s => s.SignalId == templates[i].Id).FirstOrDefault() != null;
                    MeasurementSignalSelectionModel ms = new MeasurementSignalSelectionModel(templates[i], selected);
                    FillTree(ms);
                }
            }
            // A fresh selection collection is set after every rebuild; HighlightSelectedSignals
            // then fills it.
            tvFiltersTemplates.SelectedItems = new ObservableCollection<object>();
            // The empty-tree message shows when every template was null or filtered out.
            if (tvFiltersTemplates.Nodes.Count == 0) { EmptyTreeViewMessageVisibility = Visibility.Visible; } else { EmptyTreeViewMessageVisibility = Visibility.Hidden; }
        }
        /// <summary>
        /// Adds a node at the root, or under parent when one is given, then recurses once per child
        /// template, marking each child selected when its Id is already stored for the measurement.
        /// </summary>
        public void FillTree(MeasurementSignalSelectionModel nodeContent, TreeViewNode parent = null)
        {
            TreeViewNode node;

            if (parent == null)
            {
                node = new TreeViewNode() { Content = nodeContent };
                tvFiltersTemplates.Nodes.Add(node);
            }
            else
            {
                node = new TreeViewNode() { Content = nodeContent };
                parent.ChildNodes.Add(node);
            }
            foreach (FiltersTemplate child in nodeContent.FiltersTemplate.Children)
            {
                bool selected = App.Context.SelectedMeasurements[selectedMeasurement].Where(s => s.SignalId == child.Id).FirstOrDefault() != null;
                MeasurementSignalSelectionModel ms = new MeasurementSignalSelectionModel(child, selected);
                FillTree(ms, node);
            }
        }
        private void btnDone_OnClick(object sender, RoutedEventArgs e)
        {
            DonePressed = true;
            // With nothing selected the result is false and the measurement's whole entry is
            // dropped from SelectedMeasurements. Precondition: this control is the direct Content
            // of an MLChromelessWindow, otherwise the as-cast gives null.
            if (tvFiltersTemplates.SelectedItems.Count == 0)
            {

                (Parent as MLChromelessWindow).DialogResult = false;
                App.Context.SelectedMeasurements.Remove(selectedMeasurement);
            }
            else
                (Parent as MLChromelessWindow).DialogResult = true;

        }
        /// <summary>
        /// Stored Ids with no node in the tree, such as channels filtered out by FillTree, are
        /// skipped.
        /// </summary>
        private void HighlightSelectedSignals()
        {
            tvFiltersTemplates.SelectedItems.Clear();
            if (App.Context.SelectedMeasurements.ContainsKey(selectedMeasurement))
            {
                foreach (SignalMeasurement measSignal in App.Context.SelectedMeasurements[selectedMeasurement])
                {
                    TreeViewNode node = FindNodeByID(measSignal.SignalId);
                    if (node != null)
                    {
                        tvFiltersTemplates.SelectedItems.Add(node);
                    }
                }
            }
        }
        private void tvFiltersTemplates_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            UpdateItemsLists(e.AddedItems, e.RemovedItems);
        }

        #region CHeckBox Control
        private void chkbxItemCheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            Grid Grid = (checkBox.Parent as Grid);
            MeasurementSignalSelectionModel nodeContent = Grid.DataContext as MeasurementSignalSelectionModel;
            // A two-way binding ties the check state to the model's Selected flag, which
            // UpdateItemsLists also sets.
            BindingOperations.SetBinding(checkBox, ToggleButton.IsCheckedProperty, new Binding("Selected") { Source = nodeContent, Mode = BindingMode.TwoWay });
            // Loaded fires again when a node is re-expanded, so the handler is removed first to
            // keep exactly one.
            checkBox.Click -= Checkbox_Click;
            checkBox.Click += Checkbox_Click;
        }
        /// <summary>
        /// IsChecked already holds the new state when Click fires, so checking adds the node to the
        /// tree selection and records it as added, and unchecking does the reverse.
        /// </summary>
        private void Checkbox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            Grid Grid = (checkBox.Parent as Grid);
            MeasurementSignalSelectionModel nodeContent = Grid.DataContext as MeasurementSignalSelectionModel;
            TreeViewNode node = FindNodeByID(nodeContent.FiltersTemplate.Id);
            List<object> items = new List<object> { node };
            if (checkBox.IsChecked.Value)
            {
                tvFiltersTemplates.SelectedItems.Add(node);
                UpdateItemsLists(items);
            }
            else
            {
                tvFiltersTemplates.SelectedItems.Remove(node);
                UpdateItemsLists(removedItems: items);
            }
        }
        #endregion
        private void TextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;
            Grid Grid = (textBlock.Parent as Grid);
            MeasurementSignalSelectionModel nodeContent = Grid.DataContext as MeasurementSignalSelectionModel;
            textBlock.Text = nodeContent.FiltersTemplate.Name;
        }
        /// <summary>
        /// Searches each root depth-first in pre-order and returns the first node with the Id, or
        /// null when no node matches.
        /// </summary>
        private TreeViewNode FindNodeByID(string id)
        {
            TreeViewNode node = null;
            if (tvFiltersTemplates.Nodes.Count > 0)
            {
                foreach (TreeViewNode tvi in tvFiltersTemplates.Nodes)
                {
                    node = findNode(tvi, id);
                    if (node != null) break;
                }
            }
            return node;
        }
        private TreeViewNode findNode(TreeViewNode node, string id)
        {
            TreeViewNode foundNode = null;
            if ((node.Content as MeasurementSignalSelectionModel).FiltersTemplate.Id.Equals(id)) return node;
            foreach (TreeViewNode childNode in node.ChildNodes)
            {
                foundNode = findNode(childNode, id);
                if (foundNode != null) return foundNode;
            }
            return foundNode;
        }
        /// <summary>
        /// Only element 0 of each list is read. Example: selecting an unstored Id "A" puts "A" in
        /// AddedMeasurements; deselecting it again adds nothing to RemovedMeasurements, because "A"
        /// is not stored, and removes "A" from AddedMeasurements, so the net change is none.
        /// </summary>
        private void UpdateItemsLists(IList<object> addedItems = null, IList<object> removedItems = null)
        {     
            if (addedItems!=null && addedItems.Count > 0)
            {
                TreeViewNode addedNode = addedItems[0] as TreeViewNode;
                if (App.Context.SelectedMeasurements.ContainsKey(selectedMeasurement))
                {
                    string ftID = (addedNode.Content as MeasurementSignalSelectionModel).FiltersTemplate.Id;
                    // Ids already stored are not recorded as added.
                    if (App.Context.SelectedMeasurements[selectedMeasurement].Where(sm => sm.SignalId == ftID).FirstOrDefault() == null)
                    {
                        AddedMeasurements.Add(ftID);
                    }
                    if (RemovedMeasurements.Contains(ftID))
                    {
                        RemovedMeasurements.Remove(ftID);
                    }
                    (addedNode.Content as MeasurementSignalSelectionModel).Selected = true;
                }
            }
            if (removedItems!=null && removedItems.Count > 0)
            {
                TreeViewNode removedNode= removedItems[0] as TreeViewNode;
                if (App.Context.SelectedMeasurements.ContainsKey(selectedMeasurement))
                {
                    string ftID = (removedNode.Content as MeasurementSignalSelectionModel).FiltersTemplate.Id;
                    // Only stored Ids are recorded as removed.
                    if (App.Context.SelectedMeasurements[selectedMeasurement].Where(sm => sm.SignalId == ftID).FirstOrDefault() != null)
                    {
                        RemovedMeasurements.Add(ftID);
                    }
                    if (AddedMeasurements.Contains(ftID))
                    {
                        AddedMeasurements.Remove(ftID);
                    }
                    (removedNode.Content as MeasurementSignalSelectionModel).Selected = false;
                }
            }

        }
    }
}
