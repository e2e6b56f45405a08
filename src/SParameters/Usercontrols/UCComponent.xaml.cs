using Fenlato.DSO.DotNet.SystemFramework;
using Fenlato.DSP.DotNet;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Component = Fenlato.DSP.DotNet.Component;

namespace DSOGen3.SParameters.Usercontrols
{
    /// <summary>
    /// Interaction logic for UCComponent.xaml
    /// </summary>
    public partial class UCComponent : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// utilised in state-2 and state-3, where each c++ component is represented as ml-style component (stackpanel)
        /// contains an instance of the component
        /// parent is constructors used to ascertain state of which component is being represented
        /// toBeMeasuredVisibility takes value of Visible or collapsed
        /// </summary>
        public Component Comp
        {
            // Comp and component share the same storage.
            get { return component; }
            set { component = value; }
        }

        public string ComponentName { get; set; }

        public int State { get; set; }
        public Action<UCComponent> deleteComponent;

        /// <summary>
        /// The setter discards its value; the result always comes from Comp. The handlers below
        /// raise PropertyChanged for this name after each change that can alter it.
        /// </summary>
        public bool Sparamloaded
        {
            get { return Comp.isLoaded(); }
            set { }
        }
        public Action<UCComponent> S2Pnegligible;

        public Action<UCComponent, bool> ShiftRightAction;

        public Action<UCComponent, bool> ShiftLeftAction;

        public Action<UCComponent> AddToRef;

        public Action<UCComponent> RemoveFromRef;

        public Action UpdateColour;

        public Component component;

        /// <summary>
        /// source must not be null. When showCheckbox is true, parent.SParamSetup must already
        /// exist, because its reference circuit is read.
        /// </summary>
        public UCComponent(Component source, SParamSetupWindow parent, bool showCheckbox = false, Visibility toBeMeasuredVisibility = Visibility.Collapsed)
        {
            InitializeComponent();
            this.DataContext = this;
            Comp = source;
            ComponentName = source.Name;
            State = parent.StateMachineState;
            ToBeMeasured.Visibility = toBeMeasuredVisibility;
            // The menu tick starts as the inverse of the component's negligible flag.
            ToBeMeasured.IsChecked = !source.IsS2pNegligible;

            if (showCheckbox)
            {
                // In checkbox mode the context menu is hidden, so the component can only be picked
                // for the reference circuit, not edited.
                Context.Visibility = Visibility.Collapsed;
                AddComponent.Visibility = Visibility.Visible;
                // check add component checkbox if component is present in the reference circuit
                if (parent.SParamSetup.referenceCircuit.Components.Contains(Comp) && Comp.ReferenceCircuit != null)
                {
                    // State3 attaches AddToRef only after construction. If this raises OnCheck, no
                    // callback is set yet, so the component is not added a second time.
                    AddComponent.IsChecked = true;
                }
            }
        }
        ///<summary>
        /// overloaded constructor that only sets the displayed component name
        ///</summary>
        public UCComponent(string componentName)
        {
            InitializeComponent();
            this.DataContext = this;
            ComponentName = componentName;
        }

        private void DeleteComponent_Click(object sender, RoutedEventArgs e)
        {
            deleteComponent?.Invoke(this);
        }

        private void S2PNegligible_Click(object sender, RoutedEventArgs e)
        {
            Comp.ChangeSpIsPNegligible(S2PNegligible.IsChecked);
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Sparamloaded"));
            }
            S2Pnegligible?.Invoke(this);
        }

        private void ToBeMeasured_Click(object sender, RoutedEventArgs e)
        {
            Comp.ChangeS2pToBeMeasured(!ToBeMeasured.IsChecked);
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Sparamloaded"));
            }
            // Both flag changes report through the same S2Pnegligible callback.
            S2Pnegligible?.Invoke(this);
        }

        private void ShiftLeft(object sender, RoutedEventArgs e)
        {
            // The direction travels as a bool, so one handler can serve both shift actions.
            ShiftLeftAction?.Invoke(this, false);
        }

        private void ShiftRight(object sender, RoutedEventArgs e)
        {
            ShiftRightAction?.Invoke(this, true);
        }
        // binds the component corresponding to the usercontrol as a reference component in reference circuit when addcomponent checkbox is checked
        private void AddComponent_Checked(object sender, RoutedEventArgs e)
        {
            AddToRef?.Invoke(this);
        }

        // removes the component corresponding to the usercontrol from reference circuit when addcomponent checkbox is unchecked
        private void AddComponent_Unchecked(object sender, RoutedEventArgs e)
        {
            RemoveFromRef?.Invoke(this);
        }
        /// <summary>
        /// Load S-Parameters from a local file
        /// Sender parameter gives info on the extension of the file
        /// typically will be S2P for Singleton and S4P for Diff components
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void LoadSparam(object sender, RoutedEventArgs e)
        {
            // Existing S-parameters are cleared before the dialog opens, so cancelling leaves the
            // component unloaded.
            if (Comp.isLoaded())
            {
                Comp.clearS2P();
            }

            var load = new Microsoft.Win32.OpenFileDialog();
            load.Title = "Select SPARAM File";
            // single port component
            if (sender.Equals(S2P))
            {
                load.Filter = "SPARAM File(*.S2P)|*.S2P|SPARAM File(*.S21)|*.S21";
            }

            // dual port component
            else
            {
                load.Filter = "SPARAM File(*.S4P)|*.S4P";
            }

            load.RestoreDirectory = true;
            load.ShowDialog();
            if (load.FileName != "")
            {
                // S13 is the default for S2P and S4P (1-2); only the S4P (1-3) item selects S31.
                PortOrderS4P portOrder = PortOrderS4P.PORTORDER_S13;
                if (sender.Equals(S4P13))
                    portOrder = PortOrderS4P.PORTORDER_S31;

                if (!Comp.loadSparamFile(load.FileName, portOrder))
                {
                    ML.MLMsgBox.Show("Could not find S-Parameter File " + load.FileName, "Error, S-Parameter file missing", MessageBoxButton.OK, ML.MessageBoxImage.Error);
                }
            }

            //setting the component to be must and perfect for all subsequent measurements if a sparam is loaded
            if (Comp.isLoaded())
            {
                Comp.ChangeSpIsPNegligible(false);
                Comp.ChangeS2pToBeMeasured(false);
            }
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Sparamloaded"));
            }

            // The colour callback runs after the notification, so it sees the final loaded state.
            UpdateColour?.Invoke();
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            //on pressing enter it calls the C++ function to validate the name and rename the component accordingly
            if (e.Key == Key.Return)
            {
                // The message returned by the rename is shown whatever the outcome, and the box is
                // emptied for the next entry.
                ML.MLMsgBox.Show(Comp.renameComponent(RenameComponent.Text));
                RenameComponent.Text = "";
            }
        }
    }
}
