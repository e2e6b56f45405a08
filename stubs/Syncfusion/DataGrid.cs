// Stand-in for Syncfusion's WPF data grid (SfDataGrid), its columns and its grouping.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Syncfusion.Data;

namespace Syncfusion.UI.Xaml.Grid
{
    // Columns show the MappingName property of each row, unless a CellTemplate is given.
    public class GridColumnBase : DataGridTemplateColumn
    {
        public static readonly DependencyProperty MappingNameProperty =
            DependencyProperty.Register("MappingName", typeof(string), typeof(GridColumnBase),
                new PropertyMetadata(null, (d, e) => ((GridColumnBase)d).SortMemberPath = (string)e.NewValue));

        /// <summary>
        /// A column whose HeaderText is never set shows an empty header in this stub, while
        /// SfDataGrid shows the MappingName in that case.
        /// </summary>
        public static readonly DependencyProperty HeaderTextProperty =
            DependencyProperty.Register("HeaderText", typeof(string), typeof(GridColumnBase),
                new PropertyMetadata(null, (d, e) => ((GridColumnBase)d).Header = e.NewValue));

        public static readonly DependencyProperty IsHiddenProperty =
            DependencyProperty.Register("IsHidden", typeof(bool), typeof(GridColumnBase),
                new PropertyMetadata(false, (d, e) => ((GridColumnBase)d).Visibility = (bool)e.NewValue ? Visibility.Collapsed : Visibility.Visible));

        public string MappingName
        {
            get { return (string)GetValue(MappingNameProperty); }
            set { SetValue(MappingNameProperty, value); }
        }

        public string HeaderText
        {
            get { return (string)GetValue(HeaderTextProperty); }
            set { SetValue(HeaderTextProperty, value); }
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            if (CellTemplate != null)
            {
                return base.GenerateElement(cell, dataItem);
            }
            TextBlock text = new TextBlock();
            text.SetBinding(TextBlock.TextProperty, new Binding(MappingName) { Mode = BindingMode.OneWay });
            return text;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            if (CellTemplate != null || CellEditingTemplate != null)
            {
                return base.GenerateEditingElement(cell, dataItem);
            }
            TextBox text = new TextBox();
            text.SetBinding(TextBox.TextProperty, new Binding(MappingName) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
            return text;
        }
    }

    public class GridTextColumn : GridColumnBase
    {
    }

    public class GridNumericColumn : GridColumnBase
    {
    }

    public class GridTemplateColumn : GridColumnBase
    {
    }

    public class GroupColumnDescription
    {
        public string ColumnName { get; set; }
    }

    public class GroupChangedEventArgs : EventArgs
    {
        public Group Group { get; set; }
    }

    public class GroupChangingEventArgs : EventArgs
    {
    }

    public class FilterToggleButton : ToggleButton
    {
    }

    // Grouping maps onto the DataGrid's own group descriptions; each group is shown by an Expander.
    public class SfDataGrid : DataGrid
    {
        public static readonly DependencyProperty AllowEditingProperty =
            DependencyProperty.Register("AllowEditing", typeof(bool), typeof(SfDataGrid),
                new PropertyMetadata(false, (d, e) => ((SfDataGrid)d).IsReadOnly = !(bool)e.NewValue));

        public SfDataGrid()
        {
            IsReadOnly = true;
            View = new CollectionViewAdv(Items);
            GroupColumnDescriptions.CollectionChanged += (s, e) =>
            {
                Items.GroupDescriptions.Clear();
                foreach (GroupColumnDescription description in GroupColumnDescriptions)
                {
                    Items.GroupDescriptions.Add(new PropertyGroupDescription(description.ColumnName));
                }
            };
            FrameworkElementFactory expander = new FrameworkElementFactory(typeof(Expander));
            expander.SetBinding(HeaderedContentControl.HeaderProperty, new Binding("Name"));
            expander.AddHandler(LoadedEvent, new RoutedEventHandler(GroupExpander_Loaded));
            expander.AddHandler(Expander.ExpandedEvent, new RoutedEventHandler(GroupExpander_Toggled));
            expander.AddHandler(Expander.CollapsedEvent, new RoutedEventHandler(GroupExpander_Toggled));
            expander.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            Style container = new Style(typeof(GroupItem));
            container.Setters.Add(new Setter(TemplateProperty, new ControlTemplate(typeof(GroupItem)) { VisualTree = expander }));
            GroupStyle.Add(new GroupStyle { ContainerStyle = container });
        }

        public event EventHandler<GroupChangedEventArgs> GroupExpanded;
        public event EventHandler<GroupChangedEventArgs> GroupCollapsed;

        public bool AllowEditing
        {
            get { return (bool)GetValue(AllowEditingProperty); }
            set { SetValue(AllowEditingProperty, value); }
        }

        public ObservableCollection<GroupColumnDescription> GroupColumnDescriptions { get; } = new ObservableCollection<GroupColumnDescription>();

        public CollectionViewAdv View { get; }

        public double HeaderRowHeight
        {
            get { return ColumnHeaderHeight; }
            set { ColumnHeaderHeight = value; }
        }

        public void CollapseAllGroup()
        {
            foreach (Group group in View.AllGroups())
            {
                group.IsExpanded = false;
            }
        }

        public void ExpandGroupsAtLevel(int level)
        {
            foreach (Group group in View.AllGroups().Where(g => g.Level == level))
            {
                group.IsExpanded = true;
            }
        }

        private void GroupExpander_Loaded(object sender, RoutedEventArgs e)
        {
            Expander expander = (Expander)sender;
            Group group = View.GroupOf(expander.DataContext as CollectionViewGroup);
            if (group != null)
            {
                group.FromCode = true;
                expander.SetBinding(Expander.IsExpandedProperty, new Binding("IsExpanded") { Source = group, Mode = BindingMode.TwoWay });
                group.FromCode = false;
            }
        }

        // Only a toggle by the user raises GroupExpanded / GroupCollapsed.
        private void GroupExpander_Toggled(object sender, RoutedEventArgs e)
        {
            Expander expander = (Expander)sender;
            Group group = View.GroupOf(expander.DataContext as CollectionViewGroup);
            if (e.OriginalSource != expander || group == null || group.FromCode)
            {
                return;
            }
            if (expander.IsExpanded)
            {
                GroupExpanded?.Invoke(this, new GroupChangedEventArgs { Group = group });
            }
            else
            {
                GroupCollapsed?.Invoke(this, new GroupChangedEventArgs { Group = group });
            }
        }
    }
}

namespace Syncfusion.Data
{
    // The grid's view: its groups wrap the DataGrid's own CollectionViewGroups.
    public class CollectionViewAdv
    {
        private readonly ItemCollection items;
        private readonly Dictionary<CollectionViewGroup, Group> groups = new Dictionary<CollectionViewGroup, Group>();
        private readonly Group root;
        private IDisposable deferral;

        internal CollectionViewAdv(ItemCollection items)
        {
            this.items = items;
            root = new Group(this, null, null);
        }

        public List<Group> Groups
        {
            get { return items.Groups == null ? null : items.Groups.OfType<CollectionViewGroup>().Select(g => Wrap(g, root)).ToList(); }
        }

        public void BeginInit(bool keepExpanded)
        {
            deferral = items.DeferRefresh();
        }

        public void EndInit()
        {
            deferral?.Dispose();
            deferral = null;
        }

        internal Group GroupOf(CollectionViewGroup source)
        {
            if (source == null)
            {
                return null;
            }
            AllGroups().ToList();
            return groups.TryGetValue(source, out Group group) ? group : null;
        }

        internal IEnumerable<Group> AllGroups()
        {
            Stack<Group> pending = new Stack<Group>(Groups ?? new List<Group>());
            while (pending.Count > 0)
            {
                Group group = pending.Pop();
                yield return group;
                foreach (Group child in group.Groups)
                {
                    pending.Push(child);
                }
            }
        }

        internal Group Wrap(CollectionViewGroup source, Group parent)
        {
            if (!groups.TryGetValue(source, out Group group))
            {
                group = new Group(this, source, parent);
                groups[source] = group;
            }
            return group;
        }
    }

    public class Group : System.ComponentModel.INotifyPropertyChanged
    {
        private readonly CollectionViewAdv view;
        private readonly CollectionViewGroup source;
        private bool isExpanded;

        internal Group(CollectionViewAdv view, CollectionViewGroup source, Group parent)
        {
            this.view = view;
            this.source = source;
            Parent = parent;
            Level = parent == null ? 0 : parent.Level + 1;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public object Key
        {
            get { return source?.Name; }
        }

        public Group Parent { get; }

        public List<Group> Groups
        {
            get { return source == null || source.IsBottomLevel ? new List<Group>() : source.Items.OfType<CollectionViewGroup>().Select(g => view.Wrap(g, this)).ToList(); }
        }

        public GroupRecordEntry Details
        {
            get { return new GroupRecordEntry { UnfilteredRecords = source.Items.Where(i => !(i is CollectionViewGroup)).ToList() }; }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                bool fromCode = FromCode;
                FromCode = true;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(IsExpanded)));
                FromCode = fromCode;
            }
        }

        internal int Level { get; }

        internal bool FromCode { get; set; }
    }

    public class GroupRecordEntry
    {
        public List<object> UnfilteredRecords { get; set; }
    }
}
