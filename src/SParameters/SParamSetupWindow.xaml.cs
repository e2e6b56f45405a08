using DSOGen3.SParameters.States;
using Fenlato.DSP.DotNet;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DSOGen3.SParameters
{
    /// <summary>
    /// Interaction logic for SParamSetup.xaml
    /// </summary>
    public partial class SParamSetupWindow : ML.MLChromelessWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// The six step views are only created in Window_Loaded, so updateStateView must not run
        /// before the window has loaded.
        /// </summary>
        private SParamStateMachine _stateMachine;
        private State1 _State1;
        private State2 _State2;
        private State3 _State3;
        private State4 _State4;
        private State5 _State5;
        private State6 _State6;

        public event PropertyChangedEventHandler PropertyChanged;

        public SParamStateMachine StateMachine
        {
            get { return _stateMachine; }
            set { _stateMachine = value; }
        }
        /// <summary>
        /// Read-only view of the machine's state; UCComponent reads it once, when it is
        /// constructed.
        /// </summary>
        public int StateMachineState
        {
            get { return StateMachine.State; }
        }
        public SParamSetup SParamSetup;
        public List<Fenlato.DSP.DotNet.Component> main2ref;
        public StateMachineUserAction userAction;

        public SParamSetupWindow()
        {
            //windows that opens when user clicks on S-param setup
            StateMachine = new SParamStateMachine(App.Context.DSODevice);
            // The handler is attached before State is set, so the first state change goes through
            // the same forwarding as later ones.
            StateMachine.PropertyChanged += StateMachine_PropertyChanged;
            StateMachine.State = 1;
            userAction = StateMachineUserAction.Next;
            InitializeComponent();
            // Bindings in the window resolve against the state machine, not against the window
            // itself.
            this.DataContext = StateMachine;
        }

        /// <summary>
        /// gets the prperty change of the state machine
        /// if state changes accordingly the user interface changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StateMachine_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only "State" changes are passed on, with the original event args. Other property
            // changes from the machine never reach this window's listeners.
            if (e.PropertyName == "State")
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, e);
                }
            }
        }

        /// <summary>
        /// updates the state view according to the state machine
        /// </summary>
        /// <param name="loaded"></param>
        public void updateStateView(bool loaded = false)
        {
            // Each step is one reused control instance. Clearing first keeps exactly one step on
            // screen, and re-adding a step fires its Loaded event again.
            stateView.Children.Clear();
            switch (StateMachine.State)
            {
                //stateview changes according to the state

                case 1:
                    stateView.Children.Add(_State1);
                    break;
                case 2:
                    stateView.Children.Add(_State2);
                    break;
                case 3:
                    stateView.Children.Add(_State3);
                    break;
                case 4:
                    stateView.Children.Add(_State4);
                    break;
                case 5:
                    stateView.Children.Add(_State5);
                    break;
                case 6:
                    stateView.Children.Add(_State6);
                    break;
                // A state outside 1 to 6 leaves the view empty.
                default:
                    break;
            }
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            // The machine is disposed with the window, so a closed window cannot be reopened with
            // the same machine.
            StateMachine.Dispose();
        }

        /// <summary>
        /// on loading window statemachine is updated and window is loaded as per state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Each step control captures MainController's SParamParentWindow as it is constructed,
            // so that reference must already be set when this runs.
            _State1 = new State1();
            _State2 = new State2();
            _State3 = new State3();
            _State4 = new State4();
            _State5 = new State5();
            _State6 = new State6();
            updateStateView();
        }
    }
}
