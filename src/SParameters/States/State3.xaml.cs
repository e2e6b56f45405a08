/*
 * Third wizard step: lists every main-circuit component as a tile with a checkbox. Checking or
 * unchecking a tile adds or removes that component in the reference circuit through AddToRefList
 * and RemoveFromRefList. Done and Prev trigger Next or PREVIOUS on the state machine and redraw
 * the step view.
 */
using DSOGen3.SParameters.Usercontrols;
using Fenlato.DSP.DotNet;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DSOGen3.SParameters.States
{
    /// <summary>
    /// Interaction logic for State3.xaml
    /// </summary>
    public partial class State3 : UserControl
    {
        SParamSetupWindow parentWindow = MainController.GetManager().SParamParentWindow;
        public State3()
        {
            InitializeComponent();
            
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //clearing M2R for state 3 and displaying the main circuit components
            ComponentPanel.Children.Clear();
            // Loaded runs each time this step is shown, so main2ref is reset to an empty list and
            // the panel is rebuilt rather than appended to.
            parentWindow.main2ref = new List<Component>();
            for (int indx = 0; indx < parentWindow.SParamSetup.mainCircuit.Components.Count; indx++)
            {
                // With showCheckbox true, the tile pre-checks itself when the component is already
                // in the reference circuit. The handlers are attached only afterwards, so that
                // pre-check does not call AddToRefList again.
                UCComponent componentOnScreen = new UCComponent(parentWindow.SParamSetup.mainCircuit.Components[indx], parentWindow, true, Visibility.Collapsed);
                componentOnScreen.AddToRef += AddToRefList;
                componentOnScreen.RemoveFromRef += RemoveFromRefList;
                ComponentPanel.Children.Add(componentOnScreen);
            }
        }

        private void btn_Done_Click(object sender, RoutedEventArgs e)
        {
            //loads stae 4
            parentWindow.userAction = StateMachineUserAction.Next;
            parentWindow.StateMachine.Triggered(parentWindow.userAction, parentWindow.SParamSetup);
            // Redraw after Triggered so the view reflects the new state.
            parentWindow.updateStateView(loaded: false);
        }

        private void btn_Prev_Click(object sender, RoutedEventArgs e)
        {
            //loads state 2
            parentWindow.userAction = StateMachineUserAction.PREVIOUS;
            parentWindow.StateMachine.Triggered(parentWindow.userAction, parentWindow.SParamSetup);
            parentWindow.updateStateView(loaded: false);
        }

        #region addtoref and removefromref
        // adds or removes the component of the usercontrol in the reference circuit
        private void AddToRefList(UCComponent c)
        {
            parentWindow.SParamSetup.referenceCircuit.addComponent(c.Comp);
        }

        private void RemoveFromRefList(UCComponent c)
        {
            parentWindow.SParamSetup.referenceCircuit.removeComponent(c.Comp);
        }
        #endregion
    }
}
