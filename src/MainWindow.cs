/*
 * Runs the main window's Tools and Help menu commands. Each menu item carries a MenuItemOrder in
 * its Tag, and a single handler switches on that value. Commands act on the shared App.Context
 * (device configuration, user settings and latest signal), fill controls in the MainController's
 * panels, or open modal dialogs that are themed with the current theme and owned by the main
 * window. Device configurations and docking layouts are saved to and loaded from XML files picked
 * through Windows Forms file dialogs. The S-parameter commands recalculate each filter template's
 * signal and its direct children, gather warnings into one string, and redraw the graphs when the
 * mode is S21.
 */
using Fenlato.DSO.DotNet.SystemFramework;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DSOGen3
{
    public partial class MainWindow : ML.MLChromelessWindow
    {
        // Main operations

        /// <summary>
        /// Handles the Click event of the measurement menuitems
        /// </summary>
        private async void OnMeasurementMenuItemSelected(object sender, RoutedEventArgs e)
        {
            // Every measurement menu item shares this handler, so the sender is cast back to a
            // MenuItem to reach the Tag that selects the command.
            var menuItem = sender as MenuItem;

            // Items whose Tag is not a MenuItemOrder fall through, and nothing happens for them.
            if (menuItem.Tag != null && menuItem.Tag is MenuItemOrder)
            {
                // Each case ends in a break, so one command runs per click. Cases that call
                // ShowDialog stay inside this handler until the dialog closes.
                switch ((MenuItemOrder)menuItem.Tag)
                {
                    //menus Tools
                    case MenuItemOrder.Disconnect:
                        // Disconnects through this window's own Disconnect method. No confirmation
                        // is asked here.
                        this.Disconnect();
                        break;
                    case MenuItemOrder.SaveConfigurations:
                        // If reading the device state, showing the dialog or writing the file
                        // throws, the error goes to a message box and does not leave the event
                        // handler.
                        try
                        {
                            // Takes a snapshot of the connected device's current configuration.
                            // SamplesPerSymbol depends on the phase shifter: with UsePhaseShifter
                            // true and PhaseShifterSteps of 64, the saved value is 64 whatever
                            // samplesPerBit holds; with it false, samplesPerBit is saved.
                            // NumberOfWaveforms is copied from phaseShifterSlices.
                            DeviceHistoryEntry currentConfig = new DeviceHistoryEntry()
                            {
                                IpAddress = App.Context.DSODevice.IpAddress,
                                InputFrequency = App.Context.DSODevice.ConfigurationData.InputFrequency,
                                LineRate = App.Context.DSODevice.ConfigurationData.LineRate,
                                Pattern = App.Context.DSODevice.ConfigurationData.PatternLength,
                                IsSSPRQ = App.Context.DSODevice.ConfigurationData.IsSSPRQ,
                                SignalCoding = App.Context.DSODevice.ConfigurationData.SignalCoding,
                                NumberOfWaveforms = App.Context.DSODevice.ConfigurationData.phaseShifterSlices,
                                SamplesPerSymbol = App.Context.DSODevice.ConfigurationData.UsePhaseShifter ? App.Context.DSODevice.ConfigurationData.PhaseShifterSteps : App.Context.DSODevice.ConfigurationData.samplesPerBit,
                                HardwareAverages = App.Context.DSODevice.ConfigurationData.HardwareAverages,
                                PTBEnabled = App.Context.DSODevice.ConfigurationData.PTBEnabled,
                                PTBFrequency = App.Context.DSODevice.ConfigurationData.PTBFrequency

                            };

                            // A Windows Forms dialog is used from WPF, so its result is compared
                            // against the Forms DialogResult enum and not a nullable bool.
                            var saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
                            saveFileDialog1.Filter = "XML files(*.xml)|*.xml";
                            // The suggested file name is a fixed prefix followed by the device's
                            // IP address, so saves from different devices get different default
                            // names.
                            saveFileDialog1.FileName = "Gen3DSO-" + currentConfig.IpAddress;
                            saveFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                            if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                // The file is written only when the user confirms. Cancelling
                                // saves nothing and changes nothing.
                                App.Context.SaveDeviceConfigurations(saveFileDialog1.FileName, currentConfig);
                            }

                        }
                        catch (Exception ex)
                        {
                            ML.MLMsgBox.Show(ex.Message);
                        }
                        break;
                    case MenuItemOrder.LoadConfigurations:
                        try
                        {
                            // The initial empty entry is replaced by the loaded one. It is only
                            // read after a successful load, because cancelling leaves the switch
                            // first.
                            DeviceHistoryEntry newConfig = new DeviceHistoryEntry();

                            var openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
                            openFileDialog1.Filter = "XML files(*.xml)|*.xml";
                            openFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                            // On cancel, the break in the else branch exits the switch
                            // immediately, so no panel control is touched.
                            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                // Reads the chosen XML file back into a DeviceHistoryEntry through
                                // App.Context.
                                newConfig = App.Context.LoadDeviceConfigurations(openFileDialog1.FileName);
                            }
                            else
                                break;

                            // The loaded values are written into the configuration panel's
                            // controls as text. The device itself is not changed here.
                            this.MainController.DevicePropertiesPanelObj.ConfigSettings.cmbLineRate.ComboboxText = newConfig.LineRate.ToString();
                            this.MainController.DevicePropertiesPanelObj.ConfigSettings.tbUserDefinedInputFreq.TextBoxContent = newConfig.InputFrequency.ToString();
                            this.MainController.DevicePropertiesPanelObj.ConfigSettings.cmbPattern.ComboboxText = newConfig.Pattern.ToString();
                            // For an SSPRQ configuration, the numeric pattern text written just
                            // above is overwritten, so the combo box shows SSPRQ.
                            if (newConfig.IsSSPRQ)
                            {
                                this.MainController.DevicePropertiesPanelObj.ConfigSettings.cmbPattern.ComboboxText = "SSPRQ";
                            }

                            // to   update FastBase.Loc_InputTriggerFreq
                            if (!string.IsNullOrEmpty(newConfig.InputFrequency.ToString()))
                            {
                                // Recomputes the input frequency divider from the text just placed
                                // in tbUserDefinedInputFreq. It must therefore run after that
                                // assignment.
                                this.MainController.DevicePropertiesPanelObj.ConfigSettings.UpdateInputFreqDivValue();
                            }

                            // horizontal settings
                            this.MainController.HorizontalSettingsPanelObj.ntbAccumulatedWaveform.Value = newConfig.NumberOfWaveforms;
                            // Hardware averages and samples per symbol go into the horizontal
                            // panel's numeric boxes, next to the accumulated waveform count set
                            // above.
                            this.MainController.HorizontalSettingsPanelObj.ntbNbOfHWAverages.Value = newConfig.HardwareAverages;
                            this.MainController.HorizontalSettingsPanelObj.ntbSamplesPerSymbol.Value = newConfig.SamplesPerSymbol;

                            //PTB settings
                            this.MainController.HorizontalSettingsPanelObj.chkbxPTB.IsChecked = newConfig.PTBEnabled;
                            // The PTB frequency is written as text, and the checkbox above takes
                            // PTBEnabled. The two are set independently.
                            this.MainController.HorizontalSettingsPanelObj.tbPTBFrequency.TextBoxContent = newConfig.PTBFrequency.ToString();
                            // Signal coding has no panel control in this path. It is written
                            // straight into the user settings.
                            App.Context.UserSettings.SignalCoding = newConfig.SignalCoding;


                            // Called once, after every horizontal field has received its loaded
                            // value.
                            this.MainController.HorizontalSettingsPanelObj.UpdateNumberOfSamples();
                            // Shows the Apply/Cancel controls, so the loaded values wait in the
                            // panels until the user commits or discards them.
                            App.Context.Controls.ApplyCancelVisible = Visibility.Visible;

                        }
                        catch (Exception ex)
                        {
                            // Read or parse errors are reported to the user. Any controls filled
                            // before the error keep their new values.
                            ML.MLMsgBox.Show(ex.Message);
                        }
                        break;
                    case MenuItemOrder.SaveLayout:
                        {
                            // Layout files default to the layouts folder that
                            // ApplicationDataManager derives from the device IP address.
                            // Path.Combine with one argument returns that path unchanged.
                            var saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
                            saveFileDialog1.Filter = "xml files (*.xml)|*.xml";
                            saveFileDialog1.InitialDirectory = Path.Combine(MLFrameWork.ApplicationDataManager.GetLayoutsFilePath(MLFrameWork.ApplicationDataManager.DeviceIPAddress));

                            if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                // The success message appears only when SaveDockingState returns
                                // true. A false result shows nothing here.
                                if (SaveDockingState(saveFileDialog1.FileName))
                                    ML.MLMsgBox.Show("DSO", "Layout saved successfully", MessageBoxButton.OK);
                            }
                            break;
                        }
                    case MenuItemOrder.LoadLayout:
                        {
                            var ofd = new System.Windows.Forms.OpenFileDialog();
                            ofd.Filter = "xml files (*.xml)|*.xml";
                            ofd.InitialDirectory = Path.Combine(MLFrameWork.ApplicationDataManager.GetLayoutsFilePath(MLFrameWork.ApplicationDataManager.DeviceIPAddress));

                            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                // The docking state is loaded only on OK, but the grid reordering
                                // below runs whether or not a file was chosen.
                                LoadDockingState(ofd.FileName);
                            }

                            // swap order of grids
                            for (int i = 0; i < dckManager.Children.Count; i++)
                            {
                                // Each Grid child is removed and appended to the end of
                                // dckManager.Children while the index keeps advancing, so a grid
                                // can be visited twice. Example with [Grid A, Pane, Grid B]: at
                                // index 0, A moves to give [Pane, B, A]; at index 1, B moves to
                                // give [Pane, A, B]; at index 2, B is moved again and the order
                                // stays [Pane, A, B].
                                if (dckManager.Children[i] is Grid)
                                {
                                    var child = dckManager.Children[i] as FrameworkElement;
                                    dckManager.Children.Remove(child);
                                    dckManager.Children.Add(child);
                                }
                            }
                        }
                        break;
                    case MenuItemOrder.SetupSParam:
                        {
                            // A new setup window is created on each click and stored on the
                            // manager, where other code reaches the current S-parameter setup
                            // through MainController.GetManager().
                            MainController.GetManager().SParamParentWindow = new SParameters.SParamSetupWindow();
                            MainController.GetManager().SParamParentWindow.Owner = Application.Current.MainWindow;

                            // ShowDialog returns a nullable bool, and GetValueOrDefault treats
                            // null the same as Cancel.
                            bool? result = MainController.GetManager().SParamParentWindow.ShowDialog();

                            // If 'OK' pressed, start the S-param setup
                            if (result.GetValueOrDefault())
                            {
                                // CalculateSParam receives this string by reference for every
                                // signal and child. Whatever warning text is left at the end is
                                // shown once, in a single message.
                                string warningMessage = "";

                                // Without an acquired signal there is nothing to recalculate. The
                                // handler returns here, which skips the redraw and the warning
                                // box.
                                if (App.Context.LatestSignal == null)
                                    return;

                                // Null entries in the device's filter template list are skipped.
                                foreach (var filterTemplate in App.Context.DSODevice.ProcessingEngine.FiltersTemplates)
                                {
                                    if (filterTemplate == null)
                                        continue;

                                    // Each template's signal is looked up by the template Id in
                                    // the latest acquisition, and it is flagged before
                                    // CalculateSParam runs on it.
                                    var sigData = App.Context.LatestSignal.FindById(filterTemplate.Id);
                                    sigData.ShouldCalculateSParam = true;
                                    var parentIndex = App.Context.FiltersTemplates.ToList().IndexOf(filterTemplate.FindRootTemplate());
                                    App.Context.DSODevice.ConfigurationData.CalculateSParam(sigData, ref warningMessage);


                                    // When child signals exist, each gets the same flag and
                                    // calculation. Only one level of children is visited.
                                    if (sigData.ChildSignals != null)
                                        foreach (var childSigData in sigData.ChildSignals)
                                        {
                                            childSigData.ShouldCalculateSParam = true;
                                            App.Context.DSODevice.ConfigurationData.CalculateSParam(childSigData, ref warningMessage);
                                        }
                                }

                                // If in S21 mode, redraw the graphs
                                if (App.Context.UserSettings.Mode == Modes.S21)
                                {
                                    // Every graph in GraphDictObj is re-rendered so that S21 plots
                                    // show the recalculated values. Other modes are not redrawn
                                    // here.
                                    foreach (var graph in MainController.GraphDictObj.Values)
                                    {
                                        RenderSciChart(graph);
                                    }
                                }

                                if (warningMessage != "")
                                    ML.MLMsgBox.Show("DSO", warningMessage, MessageBoxButton.OK);

                            }
                            else
                            {
                                // When the dialog is cancelled, the setup it created is disposed
                                // if one exists.
                                if (MainController.GetManager().SParamParentWindow.SParamSetup != null)
                                    MainController.GetManager().SParamParentWindow.SParamSetup.Dispose();
                            }
                        }

                        break;
                    case MenuItemOrder.S21Settings:
                        {
                            // The settings dialogs here share one pattern: a fixed-size chromeless
                            // window with the current theme and no maximise or minimise buttons,
                            // centred on and owned by the main window, with a user control as its
                            // content.
                            var window = new ML.MLChromelessWindow();
                            var control = new UserControls.S21Settings();
                            window.Width = 350;
                            window.Height = 140;
                            window.ShowMaximiseButton = false;
                            window.ShowMinimiseButton = false;
                            window.ShowInTaskbar = false;
                            window.Owner = Application.Current.MainWindow;
                            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                            window.ChangeVisual(App.Context.UserSettings.Theme);
                            window.Content = control;
                            window.ResizeMode = ResizeMode.NoResize;

                            // S-parameters are recalculated only when the dialog returns true and
                            // a signal has already been acquired. The loop below repeats the
                            // S-parameter setup steps under that combined condition.
                            var dialogResult = window.ShowDialog();
                            if (dialogResult.Value && App.Context.LatestSignal != null)
                            {
                                string warningMessage = "";
                                foreach (var filterTemplate in App.Context.DSODevice.ProcessingEngine.FiltersTemplates)
                                {
                                    if (filterTemplate == null)
                                        continue;
                                    var sigData = App.Context.LatestSignal.FindById(filterTemplate.Id);
                                    sigData.ShouldCalculateSParam = true;
                                    App.Context.DSODevice.ConfigurationData.CalculateSParam(sigData, ref warningMessage);


                                    if (sigData.ChildSignals != null)
                                        foreach (var childSigData in sigData.ChildSignals)
                                        {
                                            childSigData.ShouldCalculateSParam = true;
                                            App.Context.DSODevice.ConfigurationData.CalculateSParam(childSigData, ref warningMessage);
                                        }
                                }
                                // As in the S-parameter setup case, graphs are redrawn only in S21
                                // mode, after every signal has been recalculated.
                                if (App.Context.UserSettings.Mode == Modes.S21)
                                {
                                    foreach (var graph in MainController.GraphDictObj.Values)
                                    {
                                        RenderSciChart(graph);
                                    }
                                }

                                // Warnings collected across all signals are shown together in one
                                // message box.
                                if (warningMessage != "")
                                    ML.MLMsgBox.Show("DSO", warningMessage, MessageBoxButton.OK);
                            }
                        }
                        break;
                    case MenuItemOrder.AdditionalSettings:
                        {
                            var window = new ML.MLChromelessWindow();
                            var control = new UserControls.AdditionalSettings();
                            window.Width = 200;
                            window.Height = 110;
                            window.ShowMaximiseButton = false;
                            window.ShowMinimiseButton = false;
                            window.ShowInTaskbar = false;
                            window.Owner = Application.Current.MainWindow;
                            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                            window.ChangeVisual(App.Context.UserSettings.Theme);
                            window.Content = control;
                            window.ResizeMode = ResizeMode.NoResize;
                            // The dialog result is not checked. Any effect comes from the
                            // AdditionalSettings control itself.
                            window.ShowDialog();
                        }

                        break;
                    case MenuItemOrder.MeasurementSettings:
                        {
                            var window = new ML.MLChromelessWindow();
                            var control = new UserControls.MeasurementsSettings();
                            window.Width = 350;
                            window.Height = 180;
                            window.ShowMaximiseButton = false;
                            window.ShowMinimiseButton = false;
                            window.ShowInTaskbar = false;
                            window.Owner = Application.Current.MainWindow;
                            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                            window.ChangeVisual(App.Context.UserSettings.Theme);
                            window.Content = control;
                            window.ResizeMode = ResizeMode.NoResize;
                            // ApplyClicked is read after ShowDialog returns, so it reflects how
                            // the user left the dialog.
                            window.ShowDialog();

                            // Update measurement results IF the apply button has been clicked
                            if (control.ApplyClicked)
                            {
                                // Update each measurement
                                foreach (var meas in MeasurementsModel.SelectedMeasurements)
                                {
                                    // Skip if current mode isn't selected
                                    if (!App.Context.SelectedMeasurements.ContainsKey(meas.MeasurementEnum.Value)
                                        || meas.SelectedMode != App.Context.UserSettings.Mode)
                                    {
                                        // The ContainsKey test also protects the dictionary lookup
                                        // in the loop below from a missing key.
                                        continue;
                                    }
                                    // Check each transmitter
                                    foreach (var signalMeas in App.Context.SelectedMeasurements[meas.MeasurementEnum.Value])
                                    {
                                        // Get the transmitter's filter template
                                        var template = MainController.FiltersTemplateTreeView.tvFiltersTemplates.FindByFilterTemplateID(signalMeas.SignalId).Content as FiltersTemplate;
                                        // Each transmitter's template is found in the filter
                                        // template tree by signal Id. Measurements are reapplied
                                        // one at a time, and each await lets the UI thread run
                                        // until that measurement finishes.
                                        await ApplyMeasurement(template, meas.MeasurementEnum.Value, true);

                                        // The update flag is cleared only after ApplyMeasurement
                                        // has completed for that signal.
                                        signalMeas.ValuesNeedUpdate = false;

                                    }
                                }
                            }
                        }

                        break;
                    case MenuItemOrder.OpticalSettings:
                        {
                            var window = new ML.MLChromelessWindow();
                            var control = new UserControls.OpticalSettings();
                            window.Width = 260;
                            window.Height = 170;
                            window.ShowMaximiseButton = false;
                            window.ShowMinimiseButton = false;
                            window.ShowInTaskbar = false;
                            window.Owner = Application.Current.MainWindow;
                            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                            window.ChangeVisual(App.Context.UserSettings.Theme);
                            window.Content = control;
                            window.ResizeMode = ResizeMode.NoResize;
                            window.ShowDialog();
                        }
                        break;
                    case MenuItemOrder.SingleModeWavelength:
                        {
                            // Casts the integer to OToEWavelength and passes it to
                            // App.Context.UpdateWavelength. The multimode item below does the same
                            // with its own value.
                            App.Context.UpdateWavelength((OToEWavelength)1310);
                        }
                        break;
                    case MenuItemOrder.MultiModeWavelength:
                        {
                            App.Context.UpdateWavelength((OToEWavelength)850);
                        }
                        break;
                    case MenuItemOrder.ResetFactoryDefaults:
                        // Factory defaults are fixed values written into the configuration panel
                        // controls and the user settings.
                        MainController.DevicePropertiesPanelObj.ConfigSettings.cmbLineRate.ComboboxText = "26.5625";
                        MainController.DevicePropertiesPanelObj.ConfigSettings.cmbInputFreq.SelectedItem = "Rate/64";
                        MainController.DevicePropertiesPanelObj.ConfigSettings.cmbPattern.SelectedItem = "127";
                        App.Context.UserSettings.SignalCoding = SignalCodingEnum.NRZ;
                        // When Apply/Cancel is hidden, ApplyChanges commits the defaults at once.
                        // When it is visible, they stay pending with the other edits until the
                        // user applies.
                        if (App.Context.Controls.ApplyCancelVisible != Visibility.Visible)
                        {
                            MainController.DevicePropertiesPanelObj.ConfigSettings.ApplyChanges();
                        }

                        break;
                    //menus Help
                    case MenuItemOrder.DeviceInfo:
                        {
                            // An information-only dialog; nothing is read back after it closes.
                            var window = new ML.MLChromelessWindow();
                            var control = new UserControls.DeviceInfo();
                            window.Width = 400;
                            window.Height = 250;
                            window.ShowMaximiseButton = false;
                            window.ShowMinimiseButton = false;
                            window.ShowInTaskbar = false;
                            window.Owner = Application.Current.MainWindow;
                            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            window.ChangeVisual(App.Context.UserSettings.Theme);
                            window.Content = control;
                            window.ResizeMode = ResizeMode.NoResize;
                            window.ShowDialog();
                        }
                        break;
                    case MenuItemOrder.About:
                        {
                            var window = new ML.MLChromelessWindow();
                            // The About section is hosted in the same kind of themed, owned,
                            // non-resizable window.
                            var control = new Sections.About();
                            window.Width = 600;
                            window.Height = 400;
                            window.ShowMaximiseButton = false;
                            window.ShowMinimiseButton = false;
                            window.ShowInTaskbar = false;
                            window.Owner = Application.Current.MainWindow;
                            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            window.ChangeVisual(App.Context.UserSettings.Theme);
                            window.Content = control;
                            window.ResizeMode = ResizeMode.NoResize;
                            window.ShowDialog();
                        }
                        break;
                    case MenuItemOrder.Exit:
                        // Closes the main window through WPF's normal Close path, so its Closing
                        // and Closed handlers run.
                        this.Close();
                        break;
                }
            }
        }
    }
}
