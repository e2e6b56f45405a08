// Stand-in for the oscilloscope SDK's S-parameter setup: circuits and components as the wizard edits them; no S-parameter maths.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Fenlato.DSO.DotNet;
using Fenlato.DSO.DotNet.SystemFramework;

namespace Fenlato.DSP.DotNet
{
    public enum StateMachineUserAction
    {
        Next,
        PREVIOUS,
        DUTSignalAccepted
    }

    public enum PortOrderS4P
    {
        PORTORDER_S13,
        PORTORDER_S31
    }

    public class SParamStateMachine : INotifyPropertyChanged, IDisposable
    {
        private int state;

        public SParamStateMachine(Device device)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int State
        {
            get { return state; }
            set
            {
                state = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(State)));
            }
        }

        // The steps do not depend on the setup's content.
        public void SetSparam(SParamSetup setup)
        {
        }

        // Next and PREVIOUS move one step through the six steps; an accepted capture keeps the step.
        public void Triggered(StateMachineUserAction action, SParamSetup setup)
        {
            if (action == StateMachineUserAction.Next)
            {
                State++;
            }
            else if (action == StateMachineUserAction.PREVIOUS && State > 1)
            {
                State--;
            }
        }

        public void Dispose()
        {
        }
    }

    public class SParamDataSource
    {
        public double[] PatternPointsY { get; set; } = new double[0];
    }

    public class Component
    {
        private string sparamFile;

        internal Component(Circuit circuit, string name)
        {
            Circuit = circuit;
            Name = name;
        }

        internal Circuit Circuit { get; }
        public string Name { get; private set; }
        public Circuit ReferenceCircuit { get; internal set; }
        public bool IsS2pNegligible { get; private set; }
        public bool IsS2pToBeMeasured { get; private set; }

        public bool isLoaded()
        {
            return sparamFile != null;
        }

        public void clearS2P()
        {
            sparamFile = null;
        }

        // The file is only checked and remembered; its S-parameters are not read.
        public bool loadSparamFile(string path, PortOrderS4P portOrder)
        {
            if (!File.Exists(path))
            {
                return false;
            }
            sparamFile = path;
            return true;
        }

        public void ChangeSpIsPNegligible(bool negligible)
        {
            IsS2pNegligible = negligible;
        }

        public void ChangeS2pToBeMeasured(bool toBeMeasured)
        {
            IsS2pToBeMeasured = toBeMeasured;
        }

        public string renameComponent(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return "Please enter a name";
            }
            if (Circuit.Components.Any(c => c != this && c.Name == name))
            {
                return "Component " + name + " is already in the circuit";
            }
            Name = name;
            return "Component renamed to " + name;
        }

        internal XElement ToXml()
        {
            return new XElement("Component", new XAttribute("Name", Name), new XAttribute("Negligible", IsS2pNegligible),
                new XAttribute("ToBeMeasured", IsS2pToBeMeasured), new XAttribute("SParamFile", sparamFile ?? ""));
        }

        internal static Component FromXml(Circuit circuit, XElement element)
        {
            Component component = new Component(circuit, (string)element.Attribute("Name"))
            {
                IsS2pNegligible = (bool)element.Attribute("Negligible"),
                IsS2pToBeMeasured = (bool)element.Attribute("ToBeMeasured")
            };
            string file = (string)element.Attribute("SParamFile");
            component.sparamFile = file == "" ? null : file;
            return component;
        }
    }

    public class Circuit
    {
        private readonly SParamSetup setup;

        internal Circuit(SParamSetup setup, bool isReference)
        {
            this.setup = setup;
            IsReference = isReference;
        }

        internal bool IsReference { get; }
        public string Name { get; set; } = "";
        public List<Component> Components { get; } = new List<Component>();
        public SParamDataSource sParamDataSource { get; internal set; } = new SParamDataSource();

        public bool addComponent(string name)
        {
            if (Components.Any(c => c.Name == name))
            {
                return false;
            }
            return addComponent(new Component(this, name));
        }

        public bool addComponent(Component component)
        {
            if (Components.Contains(component))
            {
                return false;
            }
            Components.Add(component);
            if (IsReference)
            {
                component.ReferenceCircuit = this;
            }
            return true;
        }

        public bool removeComponent(Component component)
        {
            if (!Components.Remove(component))
            {
                return false;
            }
            if (IsReference)
            {
                component.ReferenceCircuit = null;
            }
            return true;
        }

        public int findIndx(Component component)
        {
            return Components.IndexOf(component);
        }

        public void shiftPositions(int index, bool right)
        {
            int other = right ? index + 1 : index - 1;
            Component moved = Components[index];
            Components[index] = Components[other];
            Components[other] = moved;
        }

        public Signal getCapture(int channel)
        {
            return setup.Device.ProcessingEngine.GetSingleSignal();
        }

        public void Serialize(string path, bool withData)
        {
            ToXml(withData).Save(path);
        }

        public static Circuit Deserialize(string path, SParamSetup setup, ProcessingEngine engine)
        {
            return FromXml(setup, XElement.Load(path), true, setup.mainCircuit);
        }

        internal XElement ToXml(bool withData)
        {
            return new XElement("Circuit", new XAttribute("Name", Name), Components.Select(c => c.ToXml()),
                withData ? new XElement("PatternPointsY", string.Join(" ", sParamDataSource.PatternPointsY)) : null);
        }

        // Components already in the main circuit are shared by name rather than read twice.
        internal static Circuit FromXml(SParamSetup setup, XElement element, bool isReference, Circuit main)
        {
            Circuit circuit = new Circuit(setup, isReference) { Name = (string)element.Attribute("Name") };
            foreach (XElement item in element.Elements("Component"))
            {
                Component shared = main?.Components.FirstOrDefault(c => c.Name == (string)item.Attribute("Name"));
                circuit.addComponent(shared ?? Component.FromXml(circuit, item));
            }
            string points = (string)element.Element("PatternPointsY");
            if (!string.IsNullOrEmpty(points))
            {
                circuit.sParamDataSource.PatternPointsY = points.Split(' ').Select(double.Parse).ToArray();
            }
            return circuit;
        }
    }

    public class SParamSetup : IDisposable
    {
        public SParamSetup(Device device)
        {
            Device = device;
            mainCircuit = new Circuit(this, false);
            referenceCircuit = new Circuit(this, true);
        }

        internal Device Device { get; }
        public Circuit mainCircuit { get; private set; }
        public Circuit referenceCircuit { get; set; }

        public IEnumerable<Component> getComponentsOfMainExcludingReference()
        {
            return mainCircuit.Components.Except(referenceCircuit.Components).ToList();
        }

        public IEnumerable<Component> getComponentsOfReferenceExcludingMain()
        {
            return referenceCircuit.Components.Except(mainCircuit.Components).ToList();
        }

        public string IsReady()
        {
            Component missing = getComponentsOfMainExcludingReference().Concat(getComponentsOfReferenceExcludingMain())
                .FirstOrDefault(c => !c.isLoaded() && !c.IsS2pNegligible && !c.IsS2pToBeMeasured);
            return missing == null ? "" : "Component " + missing.Name + " has no S-parameters: load a file, mark it negligible or measure it";
        }

        public void AcceptCapture(SignalData signal, bool isReference, int channel)
        {
            (isReference ? referenceCircuit : mainCircuit).sParamDataSource = new SParamDataSource { PatternPointsY = signal.yValues };
        }

        // The ideal reference is the channel's last capture as it is; no low-pass shaping is worked out.
        public void AssumeIdeal(double lowPassBandwidth, int channel)
        {
            SignalData captured = Device.CapturedSignal?.Data[channel];
            referenceCircuit.sParamDataSource = new SParamDataSource { PatternPointsY = captured?.yValues ?? new double[0] };
        }

        public void setSparamNativeCircuit(Circuit circuit)
        {
            referenceCircuit = circuit;
        }

        // The combined de-embedding filter is not worked out.
        public void PrepareComponentsCombinedFilter()
        {
        }

        public void Serialize(string path)
        {
            new XElement("SParamSetup", new XElement("Main", mainCircuit.ToXml(false)), new XElement("Reference", referenceCircuit.ToXml(true))).Save(path);
        }

        public static SParamSetup Deserialize(string path, Device device)
        {
            XElement root = XElement.Load(path);
            SParamSetup setup = new SParamSetup(device);
            setup.mainCircuit = Circuit.FromXml(setup, root.Element("Main").Element("Circuit"), false, null);
            setup.referenceCircuit = Circuit.FromXml(setup, root.Element("Reference").Element("Circuit"), true, setup.mainCircuit);
            return setup;
        }

        public void Dispose()
        {
        }
    }
}
