/*
 * Lets the user build the reference circuit's component list, mirrored as UCComponent controls in
 * ComponentPanel. Loading rebuilds the panel from referenceCircuit. Adding, removing and shifting
 * change the circuit and the panel together, so both keep the same order. Each control reports
 * deletes and shifts back through handlers wired when it is created. Next and Previous hand the
 * shared SParamSetup to the parent window's state machine and then redraw the current state view.
 */
using DSOGen3.SParameters;
using DSOGen3.SParameters.Usercontrols;
using ML;
using Fenlato.DSP.DotNet;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DSOGen3.SParameters.States
{
    /// <summary>
    /// Interaction logic for State4.xaml
    /// </summary>
    public partial class State4 : UserControl
    {
        public State4()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Field initializers run before the constructor body, so the manager's SParamParentWindow
        /// must already be set when this control is created.
        /// </summary>
        private SParamSetupWindow parentWindow = MainController.GetManager().SParamParentWindow;


        private void UserControl_Loaded(object sender, RoutedEventArgs e)

        {
            // Clearing first keeps repeated Loaded events from duplicating controls in the panel.
            ComponentPanel.Children.Clear();

            if (parentWindow.SParamSetup.referenceCircuit.Components.Count > 0)
            { foreach (var component in parentWindow.SParamSetup.referenceCircuit.Components) { AddComponentOnScreen(component); } }
            parentWindow.main2ref = new List<Component>();
        }
        private void btn_Next_Click(object sender, RoutedEventArgs e)
        {
            // The action is stored on the window before the state machine is triggered, and the
            // view is refreshed only after the transition.
            parentWindow.userAction = StateMachineUserAction.Next;
            parentWindow.StateMachine.Triggered(parentWindow.userAction, parentWindow.SParamSetup);
            parentWindow.updateStateView();
        }

        private void btn_Prev_Click(object sender, RoutedEventArgs e)
        {
            parentWindow.userAction = StateMachineUserAction.PREVIOUS;
            parentWindow.StateMachine.Triggered(parentWindow.userAction, parentWindow.SParamSetup);
            parentWindow.updateStateView();
        }
        private void btn_AddComponent_Click(object sender, RoutedEventArgs e)
        {
            if (txt_ComponentToAdd.TextBoxContent == "")
            {
                MLMsgBox.Show("Please enter the name of the component");
                return;
            }
            // addComponent returns false for a name already present. On success, the new component
            // is taken as the list's last entry, so it must have been appended.
            if (parentWindow.SParamSetup.referenceCircuit.addComponent(txt_ComponentToAdd.TextBoxContent))
            {
                AddComponentOnScreen(parentWindow.SParamSetup.referenceCircuit.Components[parentWindow.SParamSetup.referenceCircuit.Components.Count - 1]);
                txt_ComponentToAdd.TextBoxContent = "";
                return;
            }
            MLMsgBox.Show("Component is already in the circuit");
        }

        private void RemoveComponent(UCComponent c)
        {
            // The panel control is removed only if the circuit actually removed its component.
            if (parentWindow.SParamSetup.referenceCircuit.removeComponent(c.Comp))
            {
                ComponentPanel.Children.Remove(c);
                MLMsgBox.Show("Component has been removed from circuit");
                return;
            }
            MLMsgBox.Show("Component doesn't exist in circuit");
        }


        private void AddComponentOnScreen(Component comp)
        {
            var componentInstance = new UCComponent(comp, parentWindow, false, Visibility.Collapsed);
            componentInstance.deleteComponent += RemoveComponent;
            componentInstance.ShiftLeftAction += ShiftComponentsOnScreen;
            componentInstance.ShiftRightAction += ShiftComponentsOnScreen;
            ComponentPanel.Children.Add(componentInstance);

        }
        /// <summary>
        /// Uses the circuit index as the panel index, which holds only while both lists share the
        /// same order.
        /// </summary>
        private void ShiftComponentsOnScreen(UCComponent componentToShift, bool ShouldShiftRight)
        {
            var indxToShift = parentWindow.SParamSetup.referenceCircuit.findIndx(componentToShift.Comp);
            if (indxToShift == 0 && !ShouldShiftRight)
            {
                MLMsgBox.Show("Can't shift the component to the left");
                return;
            }
            if (indxToShift == ComponentPanel.Children.Count - 1 && ShouldShiftRight == true)
            {
                MLMsgBox.Show("Can't shift the component to the right");
                return;
            }
            // Example shifting right from index 1: removing the control moves the old index-2
            // neighbour to index 1, so inserting at 2 puts the control after it. The circuit then
            // shifts to match.
            if (ShouldShiftRight)
            {
                ComponentPanel.Children.Remove(componentToShift);
                var temp = (UCComponent)ComponentPanel.Children[indxToShift];
                ComponentPanel.Children.Insert(indxToShift + 1, componentToShift);
                parentWindow.SParamSetup.referenceCircuit.shiftPositions(indxToShift, true);
                return;
            }
            // Example shifting left from index 2: the control is removed and inserted at index 1,
            // ahead of its former left neighbour.
            ComponentPanel.Children.Remove(componentToShift);
            var componentUI2 = (UCComponent)ComponentPanel.Children[indxToShift - 1];
            ComponentPanel.Children.Insert(indxToShift - 1, componentToShift);
            parentWindow.SParamSetup.referenceCircuit.shiftPositions(indxToShift, false);
        }
    }
}
