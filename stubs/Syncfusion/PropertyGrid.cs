// Stand-in for Syncfusion's WPF property grid, its items and its editor hooks.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Syncfusion.Windows.PropertyGrid
{
    public enum UpdateSourceMode
    {
        LostFocus,
        Immediate
    }

    public interface ITypeEditor
    {
        void Attach(PropertyViewItem property, PropertyItem info);

        object Create(PropertyInfo propertyInfo);

        void Detach(PropertyViewItem property);
    }

    public abstract class BaseTypeEditor : ITypeEditor
    {
        public abstract void Attach(PropertyViewItem property, PropertyItem info);

        public abstract object Create(PropertyInfo propertyInfo);

        public abstract object Create(PropertyDescriptor propertyDescriptor);

        public abstract void Detach(PropertyViewItem property);

        public virtual bool ShouldPropertyGridTryToHandleKeyDown(Key key)
        {
            return true;
        }
    }

    public class CustomEditor
    {
        public ITypeEditor Editor { get; set; }

        public Type EditorType { get; set; }

        public Type PropertyType { get; set; }

        public bool HasPropertyType { get; set; }

        public List<object> ConstructorParameters { get; set; }

        public List<string> Properties { get; } = new List<string>();
    }

    public class CustomEditorCollection : ObservableCollection<CustomEditor>
    {
    }

    public class AutoGeneratingPropertyGridItemEventArgs : EventArgs
    {
        public object OriginalSource { get; set; }

        public bool Cancel { get; set; }
    }

    public class ValueChangedEventArgs : EventArgs
    {
        public PropertyItem Property { get; set; }

        public object OldValue { get; set; }

        public object NewValue { get; set; }
    }

    // The default editor of enum properties.
    public class ItemsSourceControl : ComboBox
    {
    }

    // One row of the grid: the property's name as header, left of its editor as content.
    public class PropertyViewItem : HeaderedContentControl
    {
        static PropertyViewItem()
        {
            FrameworkElementFactory row = new FrameworkElementFactory(typeof(DockPanel));
            FrameworkElementFactory header = new FrameworkElementFactory(typeof(ContentPresenter));
            header.SetValue(ContentPresenter.ContentSourceProperty, "Header");
            header.SetValue(WidthProperty, 150.0);
            row.AppendChild(header);
            row.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            TemplateProperty.OverrideMetadata(typeof(PropertyViewItem), new FrameworkPropertyMetadata(new ControlTemplate(typeof(PropertyViewItem)) { VisualTree = row }));
        }

        internal ITypeEditor Editor { get; set; }
    }

    public class PropertyItem : INotifyPropertyChanged
    {
        private readonly PropertyInfo info;

        internal PropertyItem(PropertyGrid grid, object selectedObject, PropertyInfo info)
        {
            this.info = info;
            PropertyGrid = grid;
            SelectedObject = selectedObject;
            if (selectedObject is INotifyPropertyChanged notifier)
            {
                notifier.PropertyChanged += SelectedObject_PropertyChanged;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public PropertyGrid PropertyGrid { get; }

        public object SelectedObject { get; }

        public string Name
        {
            get { return info.Name; }
        }

        public bool CanWrite
        {
            // Only the setter decides here; this stub ignores ReadOnlyAttribute, which Syncfusion
            // honors by making the row read-only.
            get { return info.CanWrite && info.GetSetMethod() != null; }
        }

        public PropertyInfo PropertyInformation
        {
            get { return info; }
        }

        public object Value
        {
            get { return info.GetValue(SelectedObject); }
            set
            {
                object oldValue = Value;
                object newValue = value;
                if (newValue != null && !info.PropertyType.IsInstanceOfType(newValue))
                {
                    newValue = TypeDescriptor.GetConverter(info.PropertyType).ConvertFrom(null, CultureInfo.CurrentCulture, newValue);
                }
                info.SetValue(SelectedObject, newValue);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
                PropertyGrid.RaiseValueChanged(new ValueChangedEventArgs { Property = this, OldValue = oldValue, NewValue = newValue });
            }
        }

        internal void Release()
        {
            if (SelectedObject is INotifyPropertyChanged notifier)
            {
                notifier.PropertyChanged -= SelectedObject_PropertyChanged;
            }
        }

        private void SelectedObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == Name)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }
    }

    public class PropertyGrid : ItemsControl
    {
        public static readonly DependencyProperty SelectedObjectProperty =
            DependencyProperty.Register("SelectedObject", typeof(object), typeof(PropertyGrid), new PropertyMetadata(null, OnSelectedObjectChanged));

        public static readonly DependencyProperty CustomEditorCollectionProperty =
            DependencyProperty.Register("CustomEditorCollection", typeof(CustomEditorCollection), typeof(PropertyGrid), new PropertyMetadata(null, OnRefreshNeeded));

        /// <summary>
        /// This stub stores EnableGrouping, SearchBoxVisibility and ButtonPanelVisibility but never
        /// reads them, so it draws no category groups, search box or button panel, unlike
        /// Syncfusion, which shows a search box and button panel by default and groups rows by
        /// category when grouping is on.
        /// </summary>
        public static readonly DependencyProperty EnableGroupingProperty =
            DependencyProperty.Register("EnableGrouping", typeof(bool), typeof(PropertyGrid), new PropertyMetadata(false));

        public static readonly DependencyProperty SearchBoxVisibilityProperty =
            DependencyProperty.Register("SearchBoxVisibility", typeof(Visibility), typeof(PropertyGrid), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty ButtonPanelVisibilityProperty =
            DependencyProperty.Register("ButtonPanelVisibility", typeof(Visibility), typeof(PropertyGrid), new PropertyMetadata(Visibility.Visible));

        private readonly List<PropertyItem> propertyItems = new List<PropertyItem>();

        public event PropertyChangedCallback SelectedObjectChanged;
        public event EventHandler<AutoGeneratingPropertyGridItemEventArgs> AutoGeneratingPropertyGridItem;
        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        public object SelectedObject
        {
            get { return GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }

        public CustomEditorCollection CustomEditorCollection
        {
            get { return (CustomEditorCollection)GetValue(CustomEditorCollectionProperty); }
            set { SetValue(CustomEditorCollectionProperty, value); }
        }

        public bool EnableGrouping
        {
            get { return (bool)GetValue(EnableGroupingProperty); }
            set { SetValue(EnableGroupingProperty, value); }
        }

        public Visibility SearchBoxVisibility
        {
            get { return (Visibility)GetValue(SearchBoxVisibilityProperty); }
            set { SetValue(SearchBoxVisibilityProperty, value); }
        }

        public Visibility ButtonPanelVisibility
        {
            get { return (Visibility)GetValue(ButtonPanelVisibilityProperty); }
            set { SetValue(ButtonPanelVisibilityProperty, value); }
        }

        public ObservableCollection<string> HidePropertiesCollection { get; set; } = new ObservableCollection<string>();

        public UpdateSourceMode UpdateSourceMode { get; set; }

        // Rebuilds one row per public property of SelectedObject, asking AutoGeneratingPropertyGridItem first.
        public void RefreshPropertygrid()
        {
            foreach (PropertyViewItem view in Items)
            {
                view.Editor?.Detach(view);
            }
            foreach (PropertyItem old in propertyItems)
            {
                old.Release();
            }
            Items.Clear();
            propertyItems.Clear();
            object selected = SelectedObject;
            if (selected == null)
            {
                return;
            }
            foreach (PropertyInfo info in selected.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                BrowsableAttribute browsable = info.GetCustomAttribute<BrowsableAttribute>();
                if (!info.CanRead || info.GetIndexParameters().Length > 0 || (browsable != null && !browsable.Browsable)
                    || (HidePropertiesCollection != null && HidePropertiesCollection.Contains(info.Name)))
                {
                    continue;
                }
                PropertyItem item = new PropertyItem(this, selected, info);
                AutoGeneratingPropertyGridItemEventArgs args = new AutoGeneratingPropertyGridItemEventArgs { OriginalSource = item };
                AutoGeneratingPropertyGridItem?.Invoke(this, args);
                if (args.Cancel)
                {
                    item.Release();
                    continue;
                }
                propertyItems.Add(item);
                PropertyViewItem view = new PropertyViewItem { Header = info.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName ?? info.Name };
                view.Editor = FindEditor(info);
                if (view.Editor != null)
                {
                    view.Content = view.Editor.Create(info);
                    view.Editor.Attach(view, item);
                }
                else
                {
                    view.Content = CreateDefaultEditor(item);
                }
                Items.Add(view);
            }
        }

        internal void RaiseValueChanged(ValueChangedEventArgs args)
        {
            ValueChanged?.Invoke(this, args);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            PropertyViewItem view = FindRow(e.OriginalSource as DependencyObject);
            if ((e.Key == Key.Up || e.Key == Key.Down) && view?.Editor is BaseTypeEditor editor && editor.ShouldPropertyGridTryToHandleKeyDown(e.Key))
            {
                (e.OriginalSource as UIElement)?.MoveFocus(new TraversalRequest(e.Key == Key.Up ? FocusNavigationDirection.Previous : FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }

        private static PropertyViewItem FindRow(DependencyObject element)
        {
            while (element != null && !(element is PropertyViewItem))
            {
                element = System.Windows.Media.VisualTreeHelper.GetParent(element);
            }
            return element as PropertyViewItem;
        }

        private ITypeEditor FindEditor(PropertyInfo info)
        {
            if (CustomEditorCollection == null)
            {
                return null;
            }
            CustomEditor custom = CustomEditorCollection.FirstOrDefault(c => c.Properties.Contains(info.Name))
                ?? CustomEditorCollection.FirstOrDefault(c => c.HasPropertyType && c.PropertyType == info.PropertyType);
            if (custom == null)
            {
                return null;
            }
            return custom.Editor ?? (ITypeEditor)Activator.CreateInstance(custom.EditorType, custom.ConstructorParameters?.ToArray());
        }

        private Control CreateDefaultEditor(PropertyItem item)
        {
            Binding binding = new Binding("Value")
            {
                Source = item,
                Mode = item.CanWrite ? BindingMode.TwoWay : BindingMode.OneWay,
                ValidatesOnExceptions = true,
                UpdateSourceTrigger = UpdateSourceMode == UpdateSourceMode.Immediate ? UpdateSourceTrigger.PropertyChanged : UpdateSourceTrigger.LostFocus
            };
            Control editor;
            // This stub gives only a check box, an enum combo box or a plain text box; Syncfusion
            // has its own built-in editors for further types.
            if (item.PropertyInformation.PropertyType == typeof(bool))
            {
                editor = new CheckBox { IsEnabled = item.CanWrite };
                editor.SetBinding(ToggleButton.IsCheckedProperty, binding);
            }
            else if (item.PropertyInformation.PropertyType.IsEnum)
            {
                editor = new ItemsSourceControl { ItemsSource = Enum.GetValues(item.PropertyInformation.PropertyType), IsEnabled = item.CanWrite };
                editor.SetBinding(Selector.SelectedItemProperty, binding);
            }
            else
            {
                editor = new TextBox { IsReadOnly = !item.CanWrite };
                editor.SetBinding(TextBox.TextProperty, binding);
            }
            return editor;
        }

        private static void OnSelectedObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyGrid grid = (PropertyGrid)d;
            grid.RefreshPropertygrid();
            grid.SelectedObjectChanged?.Invoke(d, e);
        }

        private static void OnRefreshNeeded(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PropertyGrid)d).RefreshPropertygrid();
        }
    }
}
