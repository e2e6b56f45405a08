/*
 * First wizard step: the user either starts a new setup named after the main circuit or loads a
 * saved one. Both paths store it on the parent window, hand it to the state machine, trigger Next
 * and redraw the step view.
 */
using Fenlato.DSP.DotNet;
using System.Windows;
using System.Windows.Controls;

namespace DSOGen3.SParameters.States
{
    /// <summary>
    /// Interaction logic for State1.xaml
    /// </summary>
    public partial class State1 : UserControl
    {
        public State1()
        {
            InitializeComponent();
        }

        SParamSetupWindow parentWindow = MainController.GetManager().SParamParentWindow;

        private void btn_New_Click(object sender, RoutedEventArgs e)
        {
            // An empty name only shows a prompt, so no setup is created and the state stays put.
            if (txt_MainCircuitName.TextBoxContent == "")
            {
                ML.MLMsgBox.Show("Please enter a Name.");
            }
            else
            {
                /// creates a new instance of the sparam
                parentWindow.SParamSetup = new SParamSetup(App.Context.DSODevice);
                // SetSparam comes before Triggered so the state machine holds the new setup when
                // it advances.
                parentWindow.StateMachine.SetSparam(parentWindow.SParamSetup);
                parentWindow.SParamSetup.mainCircuit.Name = txt_MainCircuitName.TextBoxContent;
                parentWindow.userAction = StateMachineUserAction.Next;
                parentWindow.StateMachine.Triggered(parentWindow.userAction, parentWindow.SParamSetup);
                // updateStateView reads StateMachine.State, so it must run after Triggered to show
                // the next step.
                parentWindow.updateStateView(loaded: false);
            }
        }

        private void btn_Load_Click(object sender, RoutedEventArgs e)
        {
            //deserializes a sparam file to the window
            //updates the statemachine and loads the window from the next state
            var load = new Microsoft.Win32.OpenFileDialog();
            load.Title = "Select Sparam";
            load.Filter = "Sparam File(*.SparamSetup)|*.SparamSetup";
            load.RestoreDirectory = true;
            load.ShowDialog();
            // A cancelled dialog leaves FileName empty and nothing changes.
            if (load.FileName != "")
            {
                parentWindow.SParamSetup = SParamSetup.Deserialize(load.FileName, App.Context.DSODevice);
                parentWindow.StateMachine.SetSparam(parentWindow.SParamSetup);
                parentWindow.userAction = StateMachineUserAction.Next;
                parentWindow.StateMachine.Triggered(parentWindow.userAction, parentWindow.SParamSetup);
                parentWindow.updateStateView(loaded: true);
            }
        }
    }
}
