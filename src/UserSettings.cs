/*
 * Holds the user's display and acquisition settings and raises PropertyChanged so bindings follow
 * them. Several properties reach into the rest of the application: Mode writes through to the
 * connected device's configuration, ChannelIndex and MaxAllowedSteps read from it,
 * IsSSPRQPatternSelected reads the pattern combo box of the device panel, and CaptureMode clears
 * the measurements of every graph held by MainController. IsFullScreenGraph drives AspectRatio,
 * and only AspectRatio announces the change.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Windows;
using Fenlato.DSO.DotNet.SystemFramework;

using DSOGen3.CustomEditors;
using System.Windows.Controls;

using DSOGen3.Sections;
using System.Runtime.CompilerServices;

namespace DSOGen3
{
    public class UserSettings : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so setting SignalCoding raises
        /// PropertyChanged with "SignalCoding".
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string caller = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(caller));
        }

        #endregion

        #region Fields

        private bool _isEyeTimeMeasurementsDisplayed = true;

        private Fenlato.DSO.DotNet.SystemFramework.SignalCodingEnum _signalCoding = Fenlato.DSO.DotNet.SystemFramework.SignalCodingEnum.PAM4;
        private bool _isColorGraded = true;

        private ML.MLThemes.Themes _theme;
        private CaptureModes _captureMode = CaptureModes.Single;
         private Fenlato.DSO.DotNet.SystemFramework.OToEType _selectedOtoE = Fenlato.DSO.DotNet.SystemFramework.OToEType.Calibration;
        /// <summary>
        /// MaxAllowedSteps returns the 4096 limit below when the device uses a phase shifter and
        /// Int32.MaxValue otherwise, which in practice means no cap.
        /// </summary>
        private int _maxAllowedSteps = Int32.MaxValue;
        private int _phaseShifterMaxAllowedSteps = 4096;
        private Modes _mode;

         private bool _isFullScreenGraph = true;
        private const double GoldenAspectRatio = 1.61803398875;
        /// <summary>
        /// Starts at the golden ratio, the value IsFullScreenGraph gives when true, which matches
        /// _isFullScreenGraph starting as true.
        /// </summary>
        private double _aspectRatio = GoldenAspectRatio;

        #endregion
        #region Constructor
        public UserSettings()
        {
        }
        #endregion

        #region Properties
        public bool IsEyeTimeMeasurementsDisplayed
        {
            get { return _isEyeTimeMeasurementsDisplayed; }
            set
            {
                _isEyeTimeMeasurementsDisplayed = value;
                NotifyPropertyChanged();
            }
        }
        public ML.MLThemes.Themes Theme
        {
            get { return _theme; }
            set
            {
                _theme = value;
                NotifyPropertyChanged();
            }
        }
        public ML.MLThemes.Themes InitialTheme { get; set; }

        public Modes Mode
        {
            get { return _mode; }
            set
            {
                _mode = value;
                //Update device mode here.
                if(App.Context.DSODevice != null)
                {
                    App.Context.DSODevice.ConfigurationData.View_Mode = _mode;
                }
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// Read-only and without a null check, so it needs App.Context.DSODevice to be set; it
        /// never raises PropertyChanged.
        /// </summary>
        public int ChannelIndex
        {
            get
            {
                return App.Context.DSODevice.ConfigurationData.DefaultChannel;
            }
        }
        
        public Fenlato.DSO.DotNet.SystemFramework.SignalCodingEnum SignalCoding
        {
            get { return _signalCoding; }
            set
            {
                _signalCoding = value;
                NotifyPropertyChanged();
            }
        }
        public bool IsSSPRQPatternSelected
        {
            get
            {
                // True only when the device panel's pattern combo box text is exactly "SSPRQ"; it
                // is computed on each read and never announced.
                return MainController.GetManager()?.DevicePropertiesPanelObj.ConfigSettings.cmbPattern.ComboboxText == "SSPRQ";
            }
        }
        /// <summary>
        /// Gets or sets whether the graphs are color graded.
        /// </summary>
        public bool IsColorGraded
        {
            get { return _isColorGraded; }
            set
            {
                _isColorGraded = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the next operation the software intends to perform. This usually refers to the configuration of the device that is to take place after the 
        /// current operation ends.
        /// </summary>
        public RunModeEnum NextRunMode { get; set; }

        /// <summary>
        /// Gets or sets the previous operation the software is performing/performed. This usually refers to the configuration of the device BEFORE the current operation started.
        /// </summary>
        public RunModeEnum LastRunMode { get; set; }

        public CaptureModes CaptureMode
        {
            get { return _captureMode; }
            set
            {
                // Assigning the same mode again, for example Single to Single, skips both the
                // clearing and the notification.
                if (value == _captureMode)
                    return;
                _captureMode = value;
                //Clear the measurements of every graph when the capture mode changes.
                foreach (var graph in MainController.GetManager().GraphDictObj.Values)
                {
                    graph.MeasurementsData.Clear();
                }
                NotifyPropertyChanged();
            }
        }

         public Fenlato.DSO.DotNet.SystemFramework.OToEType SelectedOtoE
        {
            get { return _selectedOtoE; }
            set {
                _selectedOtoE = value;
                NotifyPropertyChanged();
            }
        }
        public int MaxAllowedSteps
        {
            get
            {
                if(App.Context.DSODevice != null && App.Context.DSODevice.ConfigurationData.UsePhaseShifter == true)
                {
                return _phaseShifterMaxAllowedSteps;
                }
                return _maxAllowedSteps;
            }
            
        }

        public bool IsFullScreenGraph
        {
            get { return _isFullScreenGraph; }
            set 
            { 
                _isFullScreenGraph = value;
                // false gives NaN and true gives about 1.618; IsFullScreenGraph raises no
                // notification of its own, so only the AspectRatio change is announced.
                AspectRatio = value == false ? double.NaN : GoldenAspectRatio;
            }
        }

        public double AspectRatio
        {
            get => _aspectRatio;
            set
            {
                _aspectRatio = value;
                NotifyPropertyChanged();
            }
        }

        #endregion
    }
}
