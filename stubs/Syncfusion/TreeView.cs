// Stand-in for Syncfusion's WPF tree view (SfTreeView), its nodes and its event arguments.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Syncfusion.UI.Xaml.TreeView.Engine;

namespace Syncfusion.UI.Xaml.TreeView
{
    public class SfTreeView : ItemsControl
    {
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(SfTreeView),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged, CoerceSelectedItem));

        /// <summary>
        /// Uses WPF's SelectionMode, which has Single, Multiple and Extended; the library's tree
        /// view uses its own SelectionMode, which also has None and SingleDeselect.
        /// </summary>
        public static readonly DependencyProperty SelectionModeProperty =
            DependencyProperty.Register("SelectionMode", typeof(SelectionMode), typeof(SfTreeView), new PropertyMetadata(SelectionMode.Single));

        public static readonly DependencyProperty ItemContextMenuProperty =
            DependencyProperty.Register("ItemContextMenu", typeof(ContextMenu), typeof(SfTreeView), new PropertyMetadata(null));

        private ObservableCollection<object> selectedItems;
        private bool syncing;

        public SfTreeView()
        {
            Nodes = new ObservableCollection<TreeViewNode>();
            ItemsSource = Nodes;
            SelectedItems = new ObservableCollection<object>();
        }

        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<ItemDoubleTappedEventArgs> ItemDoubleTapped;
        public event EventHandler<TreeViewItemDroppingEventArgs> ItemDropping;

        public ObservableCollection<TreeViewNode> Nodes { get; }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public ObservableCollection<object> SelectedItems
        {
            get { return selectedItems; }
            set
            {
                if (selectedItems != null)
                {
                    selectedItems.CollectionChanged -= SelectedItems_CollectionChanged;
                }
                selectedItems = value;
                selectedItems.CollectionChanged += SelectedItems_CollectionChanged;
                SelectedItems_CollectionChanged(null, null);
            }
        }

        // Set as the ContextMenu of every item, so its PlacementTarget is the item's TreeViewItem.
        public ContextMenu ItemContextMenu
        {
            get { return (ContextMenu)GetValue(ItemContextMenuProperty); }
            set { SetValue(ItemContextMenuProperty, value); }
        }

        public SelectionMode SelectionMode
        {
            get { return (SelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        public void ExpandAll()
        {
            foreach (TreeViewNode node in Nodes)
            {
                node.ExpandAll();
            }
        }

        public TreeViewNode GetNodeAt(Point point)
        {
            return NodeOf(InputHitTest(point) as DependencyObject);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new NodeContainer(this);
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is NodeContainer;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ((NodeContainer)element).Prepare((TreeViewNode)item);
        }

        // Selection by the user raises SelectionChanged; selection set from code does not.
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            TreeViewNode node = NodeOf(e.OriginalSource as DependencyObject);
            if (e.Handled || node == null)
            {
                return;
            }
            List<object> added = new List<object>();
            List<object> removed = new List<object>();
            // Any mode but Single toggles the clicked node, so Extended ignores Ctrl and Shift
            // here, unlike the library's Extended mode, which uses them to add nodes and to select
            // ranges.
            if (SelectionMode == SelectionMode.Single)
            {
                if (node == SelectedItem)
                {
                    return;
                }
                removed.AddRange(selectedItems);
                added.Add(node);
                SelectedItem = node;
            }
            else if (selectedItems.Contains(node))
            {
                removed.Add(node);
                selectedItems.Remove(node);
            }
            else
            {
                added.Add(node);
                selectedItems.Add(node);
            }
            SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs(added, removed));
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            TreeViewNode node = NodeOf(e.OriginalSource as DependencyObject);
            if (node != null)
            {
                ItemDoubleTapped?.Invoke(this, new ItemDoubleTappedEventArgs { Node = node });
            }
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            ItemDropping?.Invoke(this, new TreeViewItemDroppingEventArgs { Data = e.Data, TargetNode = NodeOf(e.OriginalSource as DependencyObject) });
        }

        private static TreeViewNode NodeOf(DependencyObject element)
        {
            while (element != null && !(element is NodeContainer))
            {
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return (element as NodeContainer)?.DataContext as TreeViewNode;
        }

        // A node's Content given as the selection selects that node.
        private static object CoerceSelectedItem(DependencyObject d, object value)
        {
            if (value == null || value is TreeViewNode)
            {
                return value;
            }
            return ((SfTreeView)d).Nodes.Select(n => n.Find(value)).FirstOrDefault(n => n != null) ?? value;
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SfTreeView tree = (SfTreeView)d;
            if (tree.syncing)
            {
                return;
            }
            tree.syncing = true;
            tree.selectedItems.Clear();
            if (e.NewValue != null)
            {
                tree.selectedItems.Add(e.NewValue);
            }
            tree.syncing = false;
            tree.ShowSelection();
        }

        private void SelectedItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (syncing)
            {
                return;
            }
            syncing = true;
            SelectedItem = selectedItems.FirstOrDefault();
            syncing = false;
            ShowSelection();
        }

        private void ShowSelection()
        {
            foreach (TreeViewNode node in Nodes)
            {
                node.Show();
            }
        }

        // A node is shown by a TreeViewItem whose DataContext is the node and whose header is the node's Content.
        private class NodeContainer : TreeViewItem
        {
            private readonly SfTreeView tree;
            private TreeViewNode node;

            public NodeContainer(SfTreeView tree)
            {
                this.tree = tree;
                Expanded += (s, e) => node.Expanded = IsExpanded;
                Collapsed += (s, e) => node.Expanded = IsExpanded;
            }

            public void Prepare(TreeViewNode item)
            {
                node = item;
                Header = node.Content;
                HeaderTemplate = tree.ItemTemplate;
                ItemsSource = node.ChildNodes;
                SetBinding(ContextMenuProperty, new System.Windows.Data.Binding("ItemContextMenu") { Source = tree });
                node.StateChanged += Apply;
                Apply();
            }

            protected override DependencyObject GetContainerForItemOverride()
            {
                return new NodeContainer(tree);
            }

            protected override bool IsItemItsOwnContainerOverride(object item)
            {
                return item is NodeContainer;
            }

            protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
            {
                base.PrepareContainerForItemOverride(element, item);
                ((NodeContainer)element).Prepare((TreeViewNode)item);
            }

            private void Apply()
            {
                IsExpanded = node.Expanded;
                IsSelected = tree.selectedItems.Contains(node);
            }
        }
    }

    public class ItemSelectionChangedEventArgs : EventArgs
    {
        public ItemSelectionChangedEventArgs(IList<object> addedItems, IList<object> removedItems)
        {
            AddedItems = addedItems;
            RemovedItems = removedItems;
        }

        public IList<object> AddedItems { get; }

        public IList<object> RemovedItems { get; }
    }

    public class ItemDoubleTappedEventArgs : EventArgs
    {
        public TreeViewNode Node { get; set; }
    }

    public class TreeViewItemDroppingEventArgs : EventArgs
    {
        public IDataObject Data { get; set; }

        public TreeViewNode TargetNode { get; set; }
    }
}

namespace Syncfusion.UI.Xaml.TreeView.Engine
{
    public class TreeViewNode
    {
        public TreeViewNode()
        {
            ChildNodes = new ObservableCollection<TreeViewNode>();
            ChildNodes.CollectionChanged += (s, e) =>
            {
                foreach (TreeViewNode child in e.NewItems ?? new TreeViewNode[0])
                {
                    child.ParentNode = this;
                }
            };
        }

        internal event Action StateChanged;

        public object Content { get; set; }

        public ObservableCollection<TreeViewNode> ChildNodes { get; }

        public TreeViewNode ParentNode { get; private set; }

        /// <summary>
        /// Internal here and named Expanded; the library's TreeViewNode has a public IsExpanded
        /// property instead.
        /// </summary>
        internal bool Expanded { get; set; }

        internal void ExpandAll()
        {
            Expanded = true;
            StateChanged?.Invoke();
            foreach (TreeViewNode child in ChildNodes)
            {
                child.ExpandAll();
            }
        }

        internal TreeViewNode Find(object content)
        {
            return Content == content ? this : ChildNodes.Select(c => c.Find(content)).FirstOrDefault(n => n != null);
        }

        internal void Show()
        {
            StateChanged?.Invoke();
            foreach (TreeViewNode child in ChildNodes)
            {
                child.Show();
            }
        }
    }
}
