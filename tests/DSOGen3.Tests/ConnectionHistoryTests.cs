/*
 * Checks that lists of DeviceHistoryEntry survive XmlSerializer writing and reading, and which
 * defaults an entry gets when the XML leaves values out.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;
using DSOGen3;
using Fenlato.DSO.DotNet.SystemFramework;
using Xunit;

namespace DSOGen3.Tests
{
    public class ConnectionHistoryTests
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(ObservableCollection<DeviceHistoryEntry>));

        [Fact]
        public void HistoryWrittenAndReadBackKeepsEveryValue()
        {
            var history = new ObservableCollection<DeviceHistoryEntry>
            {
                new DeviceHistoryEntry
                {
                    // Every value differs from the defaults the second test expects, so each
                    // assertion shows that the value was written and read back rather than
                    // defaulted.
                    IpAddress = "scope-a", SignalCoding = SignalCodingEnum.PAM4, LineRate = 53.125, Pattern = 65535,
                    IsSSPRQ = true, InputFrequency = 26.5625, NumberOfWaveforms = 4, SamplesPerSymbol = 16,
                    HardwareAverages = 8, PTBEnabled = true, PTBFrequency = 1.5
                },
                new DeviceHistoryEntry { IpAddress = "scope-b" }
            };
            var writer = new StringWriter();
            Serializer.Serialize(writer, history);

            var read = (ObservableCollection<DeviceHistoryEntry>)Serializer.Deserialize(new StringReader(writer.ToString()));

            // Both entries must come back, in the order they were written.
            Assert.Equal(2, read.Count);
            DeviceHistoryEntry e = read[0];
            // Tuples compare member by member, so one assertion covers six values; exact equality
            // works here because 53.125 and 26.5625 are exact binary fractions.
            Assert.Equal(("scope-a", SignalCodingEnum.PAM4, 53.125, 65535, true, 26.5625),
                (e.IpAddress, e.SignalCoding, e.LineRate, e.Pattern, e.IsSSPRQ, e.InputFrequency));
            Assert.Equal((4, 16, 8, true, 1.5), (e.NumberOfWaveforms, e.SamplesPerSymbol, e.HardwareAverages, e.PTBEnabled, e.PTBFrequency));
            Assert.Equal("scope-b", read[1].IpAddress);
        }

        [Fact]
        public void EntryWithoutAttributesTakesTheFieldDefaults()
        {
            // ArrayOfDeviceHistoryEntry is XmlSerializer's default root name for this collection,
            // and the entry sets only IpAddress, as an attribute.
            string xml = "<ArrayOfDeviceHistoryEntry><DeviceHistoryEntry IpAddress=\"scope-c\" /></ArrayOfDeviceHistoryEntry>";

            DeviceHistoryEntry e = ((ObservableCollection<DeviceHistoryEntry>)Serializer.Deserialize(new StringReader(xml)))[0];

            Assert.Equal("scope-c", e.IpAddress);
            Assert.Equal(SignalCodingEnum.NRZ, e.SignalCoding);
            Assert.Equal((127, 1, 1, 1), (e.Pattern, e.NumberOfWaveforms, e.SamplesPerSymbol, e.HardwareAverages));
            Assert.False(e.PTBEnabled);
        }
    }
}
