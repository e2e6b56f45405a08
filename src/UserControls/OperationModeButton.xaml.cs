/*
 * A radio button for choosing an operation mode, with image paths for its enabled, disabled and
 * hover looks, a group name and a checked state, all held as dependency properties. The
 * constructor sets DataContext to the control itself, so bindings without an explicit source
 * resolve against these properties. That includes bindings placed on this control from outside,
 * which then also resolve against the control rather than the parent's data. When the inner radio
 * button's handler runs, IsCheckedChanged reports the control and its current checked value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DSOGen3.UserControls
{
    public partial class OperationModeButton : UserControl, IComponentConnector
    {
        /// <summary>
        /// Registered privately; values reach these properties through the public wrappers below.
        /// </summary>
        private static readonly DependencyProperty ToggleEnabledImageProperty = DependencyProperty.Register(
            "ToggleEnabledImage", typeof (string), typeof (OperationModeButton));


        private static readonly DependencyProperty ToggleDisabledImageProperty = DependencyProperty.Register(
            "ToggleDisabledImage", typeof (string), typeof (OperationModeButton));

        private static readonly DependencyProperty ToggleHoverImageProperty = DependencyProperty.Register(
           "ToggleHoverImage", typeof(string), typeof(OperationModeButton));

        private static readonly DependencyProperty RadioButtonGroupNameProperty = DependencyProperty.Register(
            "RadioButtonGroupName", typeof (string), typeof (OperationModeButton));

        /// <summary>
        /// Public and two-way by default, so a binding on RadioButtonIsChecked writes the checked
        /// state back to its source without a Mode being given.
        /// </summary>
        public static readonly DependencyProperty RadioButtonIsCheckedProperty = DependencyProperty.Register(
            "RadioButtonIsChecked", typeof (bool), typeof (OperationModeButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// The arguments are this control and the inner radio button's IsChecked value.
        /// </summary>
        public event Action<object, bool> IsCheckedChanged;

        public string ToggleEnabledImage
        {
            get { return (string) GetValue(ToggleEnabledImageProperty); }
            set { SetValue(ToggleEnabledImageProperty, value); }
        }

        public string ToggleDisabledImage
        {
            get { return (string) GetValue(ToggleDisabledImageProperty); }
            set { SetValue(ToggleDisabledImageProperty, value); }
        }

        public string ToggleHoverImage
        {
            get { return (string)GetValue(ToggleHoverImageProperty); }
            set { SetValue(ToggleHoverImageProperty, value); }
        }

        public string RadioButtonGroupName
        {
            get { return (string) GetValue(RadioButtonGroupNameProperty); }
            set { SetValue(RadioButtonGroupNameProperty, value); }
        }

        public bool RadioButtonIsChecked
        {
            get { return (bool) GetValue(RadioButtonIsCheckedProperty); }
            set { SetValue(RadioButtonIsCheckedProperty, value); }
        }


        public OperationModeButton()
        {
            InitializeComponent();
            DataContext = this;
        }

        private void rdbtnOpMode_Checked(object sender, RoutedEventArgs e)
        {
            if (IsCheckedChanged != null)
            {
                IsCheckedChanged(this, rdbtnOpMode.IsChecked.Value);
            }
        }
    }
}
