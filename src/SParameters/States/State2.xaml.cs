using DSOGen3.SParameters.Usercontrols;
using Fenlato.DSP.DotNet;
using ML;
using System.Windows;
using System.Windows.Controls;

namespace DSOGen3.SParameters.States
{
    /// <summary>
    /// Interaction logic for State2.xaml
    /// </summary>
    public partial class State2 : UserControl
    {
        SParamSetupWindow parentWindow = MainController.GetManager().SParamParentWindow;

        public State2()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Loaded fires each time this step is re-added to the window. Without the clear, every
        /// component would appear again on each return to this step.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // if components are already in the circuit they have to be displayed on the screen when the window is again brought up in state2
            ComponentPanel.Children.Clear();
            if (parentWindow.SParamSetup.mainCircuit.Components.Count > 0)
            {
                foreach (Component component in parentWindow.SParamSetup.mainCircuit.Components)
                {
                    AddComponentOnScreen(component);
                }
            }
        }

        private void btn_Next_Click(object sender, RoutedEventArgs e)
        {
            //next button updates the statemachine and loads state3
            parentWindow.userAction = StateMachineUserAction.Next;
            parentWindow.StateMachine.Triggered(parentWindow.userAction, parentWindow.SParamSetup);
            // The name is derived from the main circuit after the trigger, e.g. main "Lane1" gives
            // "Lane1_ref".
            parentWindow.SParamSetup.referenceCircuit.Name = parentWindow.SParamSetup.mainCircuit.Name + "_ref";
            parentWindow.updateStateView(loaded: false);
        }

        private void btn_Prev_Click(object sender, RoutedEventArgs e)
        {
            //previuos button takes back to state1
            parentWindow.userAction = StateMachineUserAction.PREVIOUS;
            parentWindow.StateMachine.Triggered(parentWindow.userAction, parentWindow.SParamSetup);
            parentWindow.updateStateView(loaded: false);
        }

        private void btn_AddComponent_Click(object sender, RoutedEventArgs e)
        {
            // user can add a component to the setup
            if (txt_ComponentToAdd.TextBoxContent == "")
            {
                //no name entered, prompt the user
                ML.MLMsgBox.Show("Please enter the name of the component");
            }
            else
            {
                // addComponent returns false when the name is already present. On success the new
                // component is taken to be the last in the list.
                if (parentWindow.SParamSetup.mainCircuit.addComponent(txt_ComponentToAdd.TextBoxContent))
                {
                    AddComponentOnScreen(parentWindow.SParamSetup.mainCircuit.Components[parentWindow.SParamSetup.mainCircuit.Components.Count - 1]);
                    txt_ComponentToAdd.TextBoxContent = "";
                }
                else
                {
                    ML.MLMsgBox.Show("Component is already in the circuit");
                }
            }
        }

        private void RemoveComponent(UCComponent c)
        {
            //removes the component from the remainin sparamsetup if valid (notfound is not returned)
            if (parentWindow.SParamSetup.mainCircuit.removeComponent(c.Comp))
            {
                ComponentPanel.Children.Remove(c);
                ML.MLMsgBox.Show("Component has been removed from circuit");
            }
            else
            {
                ML.MLMsgBox.Show("Component doesn't exist in circuit");
            }
        }

        private void AddComponentOnScreen(Component comp)
        {
            // creates an instance of a UCComponent used for displaysing components in ML-style stackpanel
            UCComponent componentOnScreen = new UCComponent(comp, parentWindow, false, Visibility.Collapsed);
            componentOnScreen.deleteComponent += RemoveComponent;
            componentOnScreen.ShiftLeftAction += ShiftComponentsOnScreen;
            componentOnScreen.ShiftRightAction += ShiftComponentsOnScreen;
            ComponentPanel.Children.Add(componentOnScreen);
        }

        /// <summary>
        /// The circuit index doubles as the panel index, which holds only while the panel order
        /// mirrors mainCircuit order.
        /// </summary>
        private void ShiftComponentsOnScreen(UCComponent componentToShift, bool ShouldShiftRight)
        {
            //shifting behavior in the c++ functions "shiftleft" and "shiftright" is implemented which represents real world functionality and reflecting it together on here
            int index = parentWindow.SParamSetup.mainCircuit.findIndx(componentToShift.Comp);
            // The first tile cannot move left and the last cannot move right. With 3 components,
            // index 2 shifting right is refused.
            if (index == 0 && !ShouldShiftRight)
            {
                ML.MLMsgBox.Show("Can't shift the component to the left");
                return;
            }
            // The non-short-circuit & gives the same result as && for two bools.
            if (index == ComponentPanel.Children.Count - 1 & ShouldShiftRight)
            {
                ML.MLMsgBox.Show("Can't shift the component to the right");
                return;
            }
            // Remove followed by Insert moves the tile. From index 1 to the right it lands at 2,
            // swapping with its neighbour.
            if (ShouldShiftRight)
            {
                ComponentPanel.Children.Remove(componentToShift);
                ComponentPanel.Children.Insert(index + 1, componentToShift);
                // The circuit is shifted after the panel, using the index from before the move.
                parentWindow.SParamSetup.mainCircuit.shiftPositions(index, true);
                return;
            }
            ComponentPanel.Children.Remove(componentToShift);
            ComponentPanel.Children.Insert(index - 1, componentToShift);
            parentWindow.SParamSetup.mainCircuit.shiftPositions(index, false);

        }
    }
}
