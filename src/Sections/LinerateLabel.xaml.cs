using System.Windows;
using System.Windows.Controls;
using ML;

namespace DSOGen3.Sections
{
    /// <summary>
    /// Interaction logic for LinerateLabel.xaml
    /// </summary>
    public partial class LinerateLabel : UserControl, IMLVisual
    {
        /// <summary>
        /// The change callback fires only when the value differs from the current one, so the
        /// constructor writes the 0.0 default to lbl_value.
        /// </summary>
        public static readonly DependencyProperty LinerateProperty =
           DependencyProperty.Register("Linerate", typeof(double), typeof(LinerateLabel), //Registers a dependency property with the specified 
                                                                                          //property name, property type, owner type, and property metadata.
               new PropertyMetadata(0.0, OnDependencyChangeWrapper));
        public double Linerate
        {
            get { return (double)GetValue(LinerateProperty); }
            set { SetValue(LinerateProperty, value); }
        }

        /// <summary>
        /// By the same rule, the constructor writes the "Gbps" default to lbl_unit.
        /// </summary>
        public static readonly DependencyProperty UnitProperty =
           DependencyProperty.Register("Unit", typeof(string), typeof(LinerateLabel),
               new PropertyMetadata("Gbps", OnDependencyChangeWrapper));

        public string Unit
        {
            get { return (string)GetValue(UnitProperty); }
            set { SetValue(UnitProperty, value); }
        }

        public LinerateLabel()
        {
            InitializeComponent();
            this.lbl_value.Text = Linerate.ToString();
            this.lbl_unit.Text = Unit;
            // Applies the saved theme at construction. ChangeVisual reapplies it when the theme
            // changes.
            MLThemes.MLThemeManager.SetTheme(this.grdLineRateTbx, App.Context.UserSettings.Theme);
        }

        /// <summary>
        /// Both properties share this callback. The cast relies on the properties being registered
        /// with LinerateLabel as owner.
        /// </summary>
        private static void OnDependencyChangeWrapper(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as LinerateLabel).OnDependencyChanged(e);
        }

        private void OnDependencyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The case labels must match the names passed to Register.
            switch (e.Property.Name)
            {
                case "Linerate":
                    // Formats with the current culture, e.g. 25.78125 shows as "25,78125" where
                    // the decimal separator is a comma.
                    this.lbl_value.Text = e.NewValue.ToString();
                    break;
                case "Unit":
                    this.lbl_unit.Text = (string)e.NewValue;
                    break;
            }
        }

        #region IMLThemesVisual
        public void ChangeVisual(MLThemes.Themes visualStyle)
        {
            MLThemes.MLThemeManager.SetTheme(this.grdLineRateTbx, visualStyle);
        }

        public void ChangeVisual(DependencyObject obj, string uri)
        {
        }
        #endregion

    }
}
