/*
 * Shows the reference and main circuits side by side and colours each component by how its
 * S-parameter data will be obtained. Loaded rebuilds both panels, passing Collapsed to reference
 * controls and Visible to main ones, then colours them. Each control's S2Pnegligible and
 * UpdateColour events trigger a recolour. Done checks readiness, builds the combined filter,
 * advances the state machine, installs this setup on the device configuration and offers to save
 * it.
 */
using DSOGen3.SParameters.Usercontrols;
using ML;
using Fenlato.DSP.DotNet;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DSOGen3.SParameters.States
{
    /// <summary>
    /// Interaction logic for State6.xaml
    /// </summary>
    public partial class State6 : UserControl
    {
        public State6()
        {
            InitializeComponent();
        }

        private SParamSetupWindow parentWindow = MainController.GetManager().SParamParentWindow;

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Both panels are cleared so a repeated Loaded event does not add duplicate controls.
            ReferenceComponents.Children.Clear();
            MainComponents.Children.Clear();
            //Add StaticComponents on the screen
            foreach (var component in parentWindow.SParamSetup.referenceCircuit.Components)
            {
                AddComponentOnScreen(component, ReferenceComponents, Visibility.Collapsed);
            }
            foreach (var component in parentWindow.SParamSetup.mainCircuit.Components)
            {
                AddComponentOnScreen(component, MainComponents, Visibility.Visible);
            }

            ColorCircuitsComponents();

        }

        private void btn_Prev_Click(object sender, RoutedEventArgs e)
        {
            parentWindow.userAction = StateMachineUserAction.PREVIOUS;
            parentWindow.StateMachine.Triggered(parentWindow.userAction, parentWindow.SParamSetup);
            parentWindow.updateStateView();
        }


        private void btn_Done_Click(object sender, RoutedEventArgs e)
        {
            if (IsValid())
            {
                parentWindow.SParamSetup.PrepareComponentsCombinedFilter();
                parentWindow.userAction = StateMachineUserAction.Next;
                parentWindow.StateMachine.Triggered(parentWindow.userAction, parentWindow.SParamSetup);
                parentWindow.updateStateView();
                // Any previously installed setup is disposed before this one replaces it on the
                // device configuration.
                if (App.Context.DSODevice.ConfigurationData.SparamSetup != null)
                {
                    App.Context.DSODevice.ConfigurationData.SparamSetup.Dispose();
                }
                App.Context.DSODevice.ConfigurationData.SparamSetup = parentWindow.SParamSetup;
                var dialog = new SparamSetupSaveWindow();
                dialog.Owner = parentWindow;
                // The save dialog is modal, so DialogResult on the setup window is set only after
                // the save dialog closes.
                dialog.ShowDialog();
                parentWindow.DialogResult = true;
            }
        }
        private void AddComponentOnScreen(Component comp, WrapPanel panel, Visibility visibility = Visibility.Collapsed)
        {
            var componentInstance = new UCComponent(comp, parentWindow, false, visibility);
            panel.Children.Add(componentInstance);

            componentInstance.S2Pnegligible += S2PboolChanged;
            componentInstance.UpdateColour += ColorCircuitsComponents;

        }

        private void S2PboolChanged(UCComponent c)
        {
            ColorCircuitsComponents();
        }

        /// <summary>
        /// Only components found in one circuit but not the other are recoloured; controls for
        /// components in both keep their current fill. Each match is found by reference with a
        /// linear scan of the panel.
        /// </summary>
        public void ColorCircuitsComponents()
        {
            foreach (var component in parentWindow.SParamSetup.getComponentsOfReferenceExcludingMain())
            {

                foreach (UCComponent comp in ReferenceComponents.Children)
                {

                    if (comp.Comp == component)
                    {
                        // Reference-only components are Gray when marked negligible or already
                        // loaded, and IndianRed otherwise.
                        comp.rect.Fill = component.IsS2pNegligible || component.isLoaded() ? Brushes.Gray : Brushes.IndianRed;
                        break;
                    }
                }
            }

            foreach (var component in parentWindow.SParamSetup.getComponentsOfMainExcludingReference())
            {
                foreach (UCComponent comp in MainComponents.Children)
                {
                    if (comp.Comp == component)
                    {
                        // For main-only components, to-be-measured is checked first, so a
                        // component that is both measured and loaded shows LawnGreen. Otherwise
                        // the reference rule applies.
                        comp.rect.Fill = component.IsS2pToBeMeasured ? Brushes.LawnGreen : component.IsS2pNegligible || component.isLoaded() ? Brushes.Gray : Brushes.IndianRed;
                        break;
                    }
                }

            }
        }



        private bool IsValid()
        {
            // IsReady returns an empty string when the setup is complete, and otherwise the
            // message shown to the user.
            string message = parentWindow.SParamSetup.IsReady();
            if (message != "")
            {
                MLMsgBox.Show(message);
                return false;
            }
            return true;
        }
    }
}
