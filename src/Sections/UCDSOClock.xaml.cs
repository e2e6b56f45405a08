/*
 * Displays a frequency value and its unit, both held as dependency properties. One static callback
 * pushes changes to either property straight into its text element, choosing the element by the
 * property's name. The control takes the user's saved theme when it is built, and ChangeVisual can
 * re-theme the same root grid later.
 */
using System.Windows;
using System.Windows.Controls;
using ML;

namespace DSOGen3.Sections
{
    /// <summary>
    /// Interaction logic for UCDSOClock.xaml
    /// </summary>
    public partial class UCDSOClock : UserControl, IMLVisual
    {
        #region "Dependency Properties"
        /// <summary>
        /// Both registrations share OnDependencyChangeWrapper, which fires only on a change, so
        /// this code never writes the defaults (0.0 and "MHz") to the labels.
        /// </summary>
        public static readonly DependencyProperty InputFrequencyProperty = DependencyProperty.Register("InputFrequency", typeof(double), typeof(UCDSOClock), new PropertyMetadata(0.0, OnDependencyChangeWrapper));
        public static readonly DependencyProperty UnitProperty = DependencyProperty.Register("Unit", typeof(string), typeof(UCDSOClock), new PropertyMetadata("MHz", OnDependencyChangeWrapper));

        #endregion

        #region "Properties"
        public double InputFrequency
        {
            get { return (double)GetValue(InputFrequencyProperty); }
            set { SetValue(InputFrequencyProperty, value); }
        }

        public string Unit
        {
            get { return (string)GetValue(UnitProperty); }
            set { SetValue(UnitProperty, value); }
        }
        #endregion

        #region "Constructors"
        public UCDSOClock()
        {
            InitializeComponent();
            MLThemes.MLThemeManager.SetTheme(grdDSOClock, App.Context.UserSettings.Theme);
        }
        #endregion

        #region "Dependency Property Event Callback Methods"
        private static void OnDependencyChangeWrapper(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UCDSOClock).OnDependencyChanged(e);
        }

        private void OnDependencyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Dispatch uses the registered name string, so renaming a property in Register also
            // needs its case label changed here.
            switch (e.Property.Name)
            {
                case "InputFrequency":
                    {
                        // The number is written with ToString under the current culture, with no
                        // fixed count of decimals.
                        lbl_value.Text = e.NewValue.ToString();
                        break;
                    }
                case "Unit":
                    {
                        lbl_unit.Text = (string)e.NewValue;
                        break;
                    }

            }
        }
        #endregion
        #region "PUBLIC METHODS"
        public void ChangeVisual(ML.MLThemes.Themes visualStyle)
        {
            ML.MLThemes.MLThemeManager.SetTheme(grdDSOClock, visualStyle);
        }

        public void ChangeVisual(System.Windows.DependencyObject obj, string uri)
        {
        }
        #endregion
    }
}
