/*
 * Offers three ways to supply reference data for the S-parameter setup: assume an ideal signal,
 * capture it now, or load a saved reference circuit file. Each choice has a radio button and a
 * text label whose handlers call the same method, which also checks that radio button. The
 * constructor resolves the filter template selected in the main tree and the channel index of its
 * root template, which AssumeIdeal passes on. Previous and Done move the parent window's state
 * machine and redraw its view.
 */
using DSOGen3.SParameters.Usercontrols;
using ML;
using Fenlato.DSO.DotNet.SystemFramework;
using Fenlato.DSP.DotNet;
using Syncfusion.UI.Xaml.TreeView.Engine;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DSOGen3.SParameters.States
{
    /// <summary>
    /// Interaction logic for State5.xaml
    /// </summary>
    public partial class State5 : UserControl
    {
        public State5()
        {
            InitializeComponent();
            // Requires a node to be selected in the filters tree whose content is a
            // FiltersTemplate; otherwise the member access throws.
            filtersTemplate = (MainController.GetManager().FiltersTemplateTreeView.tvFiltersTemplates.SelectedItem as TreeViewNode).Content as FiltersTemplate;
            // IndexOf gives -1 when the root template is not in the application's list.
            channelIndex = App.Context.FiltersTemplates.ToList().IndexOf(filtersTemplate.FindRootTemplate());
        }

        private SParamSetupWindow parentWindow = MainController.GetManager().SParamParentWindow;
        private FiltersTemplate filtersTemplate;
        private int channelIndex;

        private void btn_Prev_Click(object sender, RoutedEventArgs e)
        {
            parentWindow.userAction = StateMachineUserAction.PREVIOUS;
            parentWindow.StateMachine.Triggered(parentWindow.userAction, parentWindow.SParamSetup);
            parentWindow.updateStateView();
        }


        private void btn_Done_Click(object sender, RoutedEventArgs e)
        {
            parentWindow.userAction = StateMachineUserAction.Next;
            parentWindow.StateMachine.Triggered(parentWindow.userAction, parentWindow.SParamSetup);
            parentWindow.updateStateView();
        }

        private void btn_load_Circuit_Click(object sender, RoutedEventArgs e)
        {
        }
        private void rdbtnAssumeIdeal_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AssumeIdeal();
        }

        private void txtblckAssumeIdeal_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            AssumeIdeal();
        }

        private void rdbtnCaptureNow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Capture();

        }

        private void txtblckCaptureNow_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Capture();
        }

        private void rdbtnLoadRefCircuit_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            LoadRefCircuit();
        }

        private void txtblckLoadRefCircuit_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            LoadRefCircuit();
        }

        private void AssumeIdeal()
        {
            rdbtnAssumeIdeal.RadioButtonIsChecked = true;
            // numLpfBw.Value is nullable, and .Value throws if the box is empty.
            parentWindow.SParamSetup.AssumeIdeal(numLpfBw.Value.Value, channelIndex);
            // An empty PatternPointsY array after the call only triggers a warning; nothing the
            // call did is undone.
            if (parentWindow.SParamSetup.referenceCircuit.sParamDataSource.PatternPointsY.Length == 0)
                MLMsgBox.Show("Make sure you are connected to the DSO to ensure correct amplitudes for the ideal signal");

        }

        private void Capture()
        {
            rdbtnCaptureNow.RadioButtonIsChecked = true;
            var dialog = new CaptureDataWindow();
            dialog.Owner = parentWindow;
            // Show is modeless, so this method returns while the capture window stays open.
            dialog.Show();
        }

        private void LoadRefCircuit()
        {
            rdbtnLoadRefCircuit.RadioButtonIsChecked = true;
            System.Windows.Forms.OpenFileDialog diag = new System.Windows.Forms.OpenFileDialog();
            diag.Title = "Select Reference Circuit Data File";
            diag.Filter = "Clean Data File(*.refCirc)|*.refCirc";
            diag.RestoreDirectory = true;
            diag.ShowDialog();
            // ShowDialog's result is not checked; an empty FileName is what marks a cancelled
            // dialog.
            if (diag.FileName != "")
            {
                parentWindow.SParamSetup.referenceCircuit = Circuit.Deserialize(diag.FileName, parentWindow.SParamSetup, App.Context.DSODevice.ProcessingEngine);
                // The loaded circuit replaces the reference circuit and is then passed to
                // setSparamNativeCircuit, so both refer to the same object.
                parentWindow.SParamSetup.setSparamNativeCircuit(parentWindow.SParamSetup.referenceCircuit);
                MLMsgBox.Show("Reference data loaded");
            }
        }

    }
}
