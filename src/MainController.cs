/*
 * Holds one process-wide instance that gives the rest of the application access to the main
 * window, docking manager, side panels, property grid, footer, graphs and S-parameter window. The
 * static inst is created when the class is first used, and its field initializers build each panel
 * at that moment, while MainWindowObj, GraphPanelObj and SParamParentWindow stay null until
 * something assigns them. Callers reach the instance through GetManager or GetMainController,
 * which return the same object, and a setter replaces the shared reference for every later caller.
 */
using System.Windows;

using ML;

using System.Collections.Concurrent;

using Fenlato.DSO.DotNet.SystemFramework;
using DSOGen3.Sections;

namespace DSOGen3
{
    public sealed class MainController
    {
        public ML.MLDockingManager DockingManagerObj
        {
            get { return dockingManagerObj_; }
            set { dockingManagerObj_ = value; }
        }

        private MainWindow _mainWindow;
        public MainWindow MainWindowObj
        {
            get { return _mainWindow; }
            set { _mainWindow = value; }
        }

        public DevicePropertiesPanel DevicePropertiesPanelObj
        {
            get { return devicePropertiesPanelObj_; }
            set { devicePropertiesPanelObj_ = value; }
        }

        public OtherSettings OthersSettingsPanelObj
        {
            get { return othersSettingsPanelObj_; }
            set { othersSettingsPanelObj_ = value; }
        }
        public VerticalSettings VerticalSettingsPanelObj
        {
            get { return verticalSettingsPanelObj_; }
            set { verticalSettingsPanelObj_ = value; }
        }

        public HorizontalSettings HorizontalSettingsPanelObj
        {
            get { return horizontalSettingsPanelObj_; }
            set { horizontalSettingsPanelObj_ = value; }
        }

        public LeftPanelFilters LeftPanelFiltersObj
        {
            get { return leftPanelFiltersObj_; }
            set { leftPanelFiltersObj_ = value; }
        }

        public LeftPanelMeasurements LeftPanelMeasurementsObj
        {
            get { return leftPanelMeasurementsObj_; }
            set { leftPanelMeasurementsObj_ = value; }
        }

        public FiltersTemplates FiltersTemplateTreeView
        {
            get { return _filtersTemplate; }
            set { _filtersTemplate = value; }
        }

        public PropertyGridInfo PropertyGridObj
        {
            get { return propertyGridObj_; }
            set { propertyGridObj_ = value; }
        }
        public FooterPanel FooterPanelObj
        {
            get { return footerPanelObj_; }
            set { footerPanelObj_ = value; }
        }

        private SParameters.SParamSetupWindow _SParamParentWindow;
        public SParameters.SParamSetupWindow SParamParentWindow
        {
            get { return _SParamParentWindow; }
            set { _SParamParentWindow = value; }
        }

        /// <summary>
        /// Unlike the panel fields this has no initializer, so it stays null until assigned.
        /// </summary>
        private Graph graphPanelObj_;
        public Graph GraphPanelObj
        {
            get { return graphPanelObj_; }
            set { graphPanelObj_ = value; }
        }

        /// <summary>
        /// Graphs keyed by string; UserSettings.CaptureMode walks its values to clear each graph's
        /// measurements.
        /// </summary>
        public ConcurrentDictionary<string, Graph> GraphDictObj
        {
            get { return graphDictObj_; }
            set { graphDictObj_ = value; }
        }

        /// <summary>
        /// Method and property forms of the same accessor; both return inst.
        /// </summary>
        public static MainController GetManager()
        {
            return inst;
        }

        public static MainController GetMainController
        {
            get { return inst; }
        }

        #region Fields

        /// <summary>
        /// Each panel field gets a new instance while inst is built, so its getter returns null
        /// only if a caller later assigns null.
        /// </summary>
        private ML.MLDockingManager dockingManagerObj_ = new MLDockingManager();
        private DevicePropertiesPanel devicePropertiesPanelObj_ = new DevicePropertiesPanel();
        private OtherSettings othersSettingsPanelObj_ = new OtherSettings();
        private VerticalSettings verticalSettingsPanelObj_ = new VerticalSettings();
        private HorizontalSettings horizontalSettingsPanelObj_ = new HorizontalSettings();
        private LeftPanelFilters leftPanelFiltersObj_ = new LeftPanelFilters();
        private LeftPanelMeasurements leftPanelMeasurementsObj_ = new LeftPanelMeasurements();
        private FiltersTemplates _filtersTemplate = new FiltersTemplates();
        private PropertyGridInfo propertyGridObj_ = new PropertyGridInfo();
        private FooterPanel footerPanelObj_ = new FooterPanel();

        #endregion

        private ConcurrentDictionary<string, Graph> graphDictObj_ = new ConcurrentDictionary<string, Graph>();
        #region private fields
        /// <summary>
        /// Singleton instance into the data module.
        /// </summary>
        private static MainController inst = new MainController();

        #endregion
        #region Constructor
        /// <summary>
        /// This constructor is public, so more instances can be made, but those are separate
        /// objects with their own panels and are not what GetManager returns.
        /// </summary>
        public MainController()
        {
        }
        #endregion
    }
}
