/*
 * Deserializes small simulation-settings XML into SimulationModel and checks the values kept and
 * the error that CheckForError reports.
 */
using System.IO;
using System.Xml.Serialization;
using DSOGen3.Wrappers;
using Xunit;

namespace DSOGen3.Tests
{
    public class SimulationModelTests
    {
        // The connection settings dialog reads the simulation settings file with XmlSerializer.
        private static SimulationModel Read(string body)
        {
            var serializer = new XmlSerializer(typeof(SimulationModel));
            // The body is wrapped in DSOSimulationData because XmlSerializer throws when the root
            // element does not match the type's root name.
            return (SimulationModel)serializer.Deserialize(new StringReader("<DSOSimulationData>" + body + "</DSOSimulationData>"));
        }

        [Fact]
        public void FileValuesAndSamplesAreKept()
        {
            SimulationModel m = Read("<ACalibrationFactor>1.5</ACalibrationFactor><BCalibrationFactor>-2</BCalibrationFactor>"
                + "<LineRate>26.5625</LineRate><SamplingFrequency>0.1</SamplingFrequency><PatternLength>127</PatternLength>"
                + "<SignalCoding>NRZ</SignalCoding><Samples><Sample><X>0</X><Y>0.25</Y></Sample><Sample><X>1</X><Y>-0.5</Y></Sample></Samples>");

            // PatternLength is read as a double, 127.0.
            Assert.Equal((1.5, -2.0, 26.5625, 0.1, 127.0), (m.ACalibrationFactor, m.BCalibrationFactor, m.LineRate, m.SamplingFrequency, m.PatternLength));
            Assert.Equal("NRZ", m.SignalCoding);
            Assert.Equal(2, m.Samples.Count);
            // Samples keep their order: the second sample holds X 1 and Y -0.5.
            Assert.Equal((1.0, -0.5), (m.Samples[1].X, m.Samples[1].Y));
            Assert.Equal(SimulationModel.ErrorType.NoError, m.CheckForError());
        }

        [Fact]
        public void CheckForErrorNamesTheFirstMissingRequiredValue()
        {
            // An empty body gives ACalibrationFactor; with A and B present (B as 0), LineRate is
            // named even though the sampling frequency, pattern length, coding and samples are
            // also missing.
            Assert.Equal(SimulationModel.ErrorType.ACalibrationFactor, Read("").CheckForError());
            Assert.Equal(SimulationModel.ErrorType.LineRate,
                Read("<ACalibrationFactor>1</ACalibrationFactor><BCalibrationFactor>0</BCalibrationFactor>").CheckForError());
        }
    }
}
