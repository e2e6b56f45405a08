/*
 * Rounds integers to powers of two or to multiples, converts between an input frequency and a
 * "Rate/N" label, rotates arrays, derives a contrasting gray for cells, saves a captured channel
 * as a zipped XML simulation file or as CSV, exports S21 data, and holds lookup tables that map
 * measurement and capture-status enums to display text and colors. The methods keep no state of
 * their own. The save method reads the latest signal and the device configuration from App.Context
 * at call time. The lookup tables are public static dictionaries, built once when the class is
 * first used.
 */
using ML;
using Fenlato.DSO.DotNet;
using Fenlato.DSO.DotNet.SystemFramework;
using Fenlato.UIUtilities.Chart;
using Syncfusion.SfSkinManager;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Numerics;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;

namespace DSOGen3
{
    /// <summary>
    /// Every member is static, so callers use Common directly and no call depends on an earlier
    /// one; the only shared data are the public dictionaries at the end, which any caller can also
    /// change.
    /// </summary>
    public class Common
    {
        /// <summary>
        /// Rounds a value to the nearest power of two, with exact halfway cases going up. The
        /// highest set bit gives the lower power, and the bits below it decide whether to keep it
        /// or double it. Any value below 2, negatives included, yields 1.
        /// </summary>
        public static int ToNearestPowerOfTwo(int value)
        {
            if (value < 2)
                return 1;  // Special case for values 0 and 1

            // C# takes an int shift count modulo 32, so indices 63 down to 32 test bits 31 down to
            // 0 again. Bit 31 is never set in a value of at least 2, so the first hit is still the
            // highest set bit and the result is the same as a loop from 31.
            for (int i = 63; i >= 0; i--)
            {
                if ((value & (1 << i)) != 0)  // Found the highest set bit
                {
                    // Compares the remainder below the top bit with half the top power: 5 is 4 + 1
                    // and 1 < 2, so 4; 6 is 4 + 2 and 2 is not below 2, so 8; 3 is 2 + 1 and 1 is
                    // not below 1, so 4.
                    if ((value & ~(1 << i)) < (1 << i) / 2)
                        return 1 << i;
                    else
                        return 1 << (i + 1);  // Otherwise, round up to the next power of 2
                }
            }

            return -1;  // In case non is found, return -1
        }

        /// <summary>
        /// Rounds value to the nearest multiple of multipleOf, with halves going up, by scaling to
        /// units of multipleOf and truncating. With multipleOf 8, 13 gives 1.625, which is at least
        /// 1.5, so 16; 11 gives 1.375, so 8. The cast truncates toward zero, so this rule holds as
        /// stated for non-negative values.
        /// </summary>
        public static int RoundValue(int multipleOf, double value)
        {
            
            int y = 0;     

            double z = value / multipleOf;

            if (z >= (int)z + 0.5)
                y = ((int)z + 1) * multipleOf;
            else
                y = (int)z * multipleOf;

            // A zero result is replaced by multipleOf, so with multipleOf 8 a value of 3 (0.375)
            // also gives 8, and a nonzero multipleOf never yields 0.
            if (y == 0)
                return multipleOf;      // for values 0 < x < 0.5

            return y;
        }
        /// <summary>
        /// Builds a label from linerate × 1000 / inputfreq, written after "Rate/" with
        /// double.ToString in the current culture. Linerate 25 and inputfreq 1000 give "Rate/25". A
        /// non-integer quotient keeps its decimals, and GetInputFreqFromString cannot parse such a
        /// label back.
        /// </summary>
        public static String ConvertInputFreqToString(double inputfreq,double linerate)
        {
            double prclock = (linerate * 1000) / inputfreq;
            return "Rate/" + prclock.ToString();
        }

        /// <summary>
        /// Reverses ConvertInputFreqToString: parses the integer after the first '/' and divides
        /// linerate × 1000 by it, so "Rate/25" with linerate 25 gives 1000. With no '/', IndexOf
        /// returns -1 and the whole string is parsed. Non-integer text makes int.Parse throw, and
        /// "Rate/0" gives infinity because the division is in double.
        /// </summary>
        public static double GetInputFreqFromString(String inputfreq, double linerate)
        {
            int period_bits = int.Parse( inputfreq.Substring(inputfreq.IndexOf('/') + 1));
            return (linerate * 1000) / period_bits;
        }
        /// <summary>
        /// Returns a new array rotated right by NbOfSteps, or left for a negative count, after
        /// optionally reversing the order; the input is copied into a list and left unchanged. For
        /// [1,2,3,4,5], 2 gives [4,5,1,2,3], -2 gives [3,4,5,1,2], and 1 with reverse set gives
        /// [1,5,4,3,2].
        /// </summary>
        public static double[] CircularShift(double[] input, int NbOfSteps = 1 , bool reverse = false)
        {
            // Reduces the count modulo the length and keeps its sign, so for five elements 7 acts
            // as 2 and -7 as -2. An empty input throws DivideByZeroException here.
            NbOfSteps %= input.Length;
            List<double> inputValues = new List<double>(input);

            double[] outputValues = new double[input.Length];

            if (reverse)
                inputValues.Reverse();

            List<double> values1 = new List<double>();
            List<double> values2 = new List<double>();

            // Start of the tail that moves to the front: the last NbOfSteps items for a right
            // shift, or everything from index |NbOfSteps| for a left shift. A count of 0 starts at
            // Count, so values1 stays empty and the order is unchanged.
            int j = NbOfSteps < 0 ? Math.Abs(NbOfSteps) : inputValues.Count - NbOfSteps;
            for (; j < inputValues.Count; j++)
            {
                values1.Add(inputValues[j]);
            }
            int j1 = 0;
            // Collects the head that goes behind the tail, using the same boundary as j, so
            // values1 and values2 together hold each element exactly once.
            for (; j1 < (NbOfSteps < 0 ? Math.Abs(NbOfSteps) : inputValues.Count - NbOfSteps); j1++)
            {
                values2.Add(inputValues[j1]);
            }

            // Rebuilds the list as tail followed by head, then copies it into an output array of
            // the original length.
            inputValues.Clear();
            for (int i = 0; i < values1.Count; i++)
            {
                inputValues.Add(values1[i]);
            }
            for (int i = 0; i < values2.Count; i++)
            {
                inputValues.Add(values2[i]);
            }
            for (int i = 0; i < inputValues.Count; i++)
            {
                outputValues[i] = inputValues[i];
            }

            return outputValues;
        }
        public static void Swap(ref double value1, ref double value2)
        {
            double temp = value1;
            value1 = value2;
            value2 = temp;
        }

        // Range 0 -255 , 128 threshold
        public static SolidColorBrush GetCellBackgroundColor(SolidColorBrush foreground, SolidColorBrush originalBackColor)
        {
            // Averages the foreground channels and moves the average 120 toward the other end of
            // the range, up for dark colors and down for light ones, then returns that value as an
            // opaque gray. Foreground (200,200,200) gives gray 80, and black gives gray 120.
            // Results stay within 120–247 or 8–135, so the byte casts never wrap. The variables
            // named blue and green hold G and B, but only their sum is used.
            double red = foreground.Color.R;
            double blue = foreground.Color.G;
            double green = foreground.Color.B;
            byte avg = (byte)((red + blue + green) / 3);
            int delta = 120 * (avg < 128 ? 1 : -1);

            byte redNew = (byte)(avg + delta);
            byte blueNew = (byte)(avg + delta);
            byte greenNew = (byte)(avg + delta);
            // The three new channels are equal, so this average equals each of them, and the sum
            // is computed in int, so it cannot overflow.
            byte avgNew = (byte)((redNew + blueNew + greenNew) / 3);

            return new SolidColorBrush(Color.FromArgb(255, avgNew, avgNew, avgNew));
        }

        /// <summary>
        /// Writes a captured channel to disk and returns false only when App.Context has no latest
        /// signal; every other path returns true, including a cancelled dialog or an unrecognized
        /// extension. With automatic set, no dialog is shown and an .xdsim file is written beside
        /// the executable; otherwise the user picks an .xdsim or .csv path. Samples come from sd,
        /// and all metadata comes from the current device configuration for channelIndex.
        /// </summary>
        public static bool SaveSimulationFile(string fileName, SignalData sd, int channelIndex, bool automatic = false)
        {
            if (App.Context.LatestSignal == null)
            {
                return false;
            }

            var saveFileDailog = new System.Windows.Forms.SaveFileDialog();
            saveFileDailog.Filter = "DSO Simulation Files (*.xdsim)|*.xdsim|csv files (*.csv)|*.csv";
            // Backslashes in the suggested name become underscores, so a name that contains them
            // stays one file name.
            saveFileDailog.FileName = fileName.Replace("\\", "_");
            saveFileDailog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            if (automatic)
            {
                // Creates the Simulations folder beside the executing assembly; CreateDirectory
                // does nothing if the folder already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Simulations\\");
                // Prefixes the name with the local time to the minute, so two automatic saves of
                // the same name within one minute overwrite each other.
                saveFileDailog.FileName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Simulations\\" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm") + "_" + saveFileDailog.FileName;
                string path = saveFileDailog.FileName;
                // Automatic mode writes only an .xdsim name, matched case-insensitively; any other
                // extension writes nothing but still returns true.
                if (Path.GetExtension(path).ToUpper().Equals(".xdsim".ToUpper()))
                {
                    // Metadata is read from the live configuration at save time, so it reflects
                    // the device settings when the file is written, not when sd was captured.
                    DeviceConfiguration deviceConfig = App.Context.DSODevice.ConfigurationData;
                    SimulationData data = new SimulationData()
                    {
                        SamplesPerBit = deviceConfig.samplesPerBit,
                        WaveformCount = deviceConfig.phaseShifterSlices,
                        PatternLength = deviceConfig.PatternLength,
                        LineRate = deviceConfig.LineRate,
                        InputFrequency = deviceConfig.InputFrequency,
                        SamplingFrequency = deviceConfig.SamplingFrequency,
                        isSSPRQ = deviceConfig.IsSSPRQ,
                        BoardId = (uint)deviceConfig.DeviceID,
                        SignalCoding = deviceConfig.SignalCoding,
                        UsePhaseShifter = deviceConfig.UsePhaseShifter,
                        IsOptical = deviceConfig.IsOptical[channelIndex],
                        TiaGain = deviceConfig.GainLevel,
                        isPNQDoubled = deviceConfig.IsPNQDoubled,
                        AnalogBandwidth = deviceConfig.AnalogBandwidth[0] / 1e9,
                        HardwareRevision = deviceConfig.HardwareRevision,
                        FirmwareRevision = deviceConfig.FirmwareRevision,
                        FPGAFirmwareRevision = deviceConfig.FPGAFirmwareRevision,
                        SircReferenceRate = deviceConfig.SIRCReferenceRate[channelIndex]
                    };

                    // The A and B calibration factors and the VRMS gain are stored for every
                    // channel type; the optical-only factors are set below.
                    data.ACalibrationFactor = deviceConfig.ACalibrationFactors[channelIndex];
                    data.BCalibrationFactor = deviceConfig.BCalibrationFactors[channelIndex];
                    data.VRMS = deviceConfig.GetCurrentVrmsGain(channelIndex);

                    // The loop runs over xPattern, so the native y values must be at least as
                    // long. Samples and AnalogBandwidth are stored as the dialog path stores them.
                    double[] y = sd.GetNativeYValues();
                    for (int i = 0; i < sd.xPattern.Length; i++)
                    {
                        data.Samples.Add(new Fenlato.DSO.DotNet.Sample() { X = sd.xPattern[i], Y = y[i] });
                    }

                    // Stays empty unless a branch below assigns it, so an optical channel whose
                    // gain level is outside G0–G2 stores no SIRC impulse and gets no AOP or
                    // amplitude calibration factors here.
                    double[] sircFilter = new double[0];
                    if (deviceConfig.IsOptical[channelIndex])
                    {
                        data.AOP = (double)deviceConfig.AOP[channelIndex];
                        // SIRCFilterGain holds three filters per channel, one per gain level, so
                        // index 3 × channelIndex + k selects level k; channel 1 at G2 reads entry
                        // 5. Level Gk reads the calibration arrays whose names end in G(k+1).
                        switch (deviceConfig.GainLevel)
                        {
                            case Gain_Level_Enum.G0:
                                sircFilter = deviceConfig.SIRCFilterGain[3 * channelIndex];
                                data.ACalibrationFactorAOP = deviceConfig.ACalibrationFactorsAOPG1[channelIndex];
                                data.BCalibrationFactorAOP = deviceConfig.BCalibrationFactorsAOPG1[channelIndex];
                                data.ACalibrationFactorAmp = deviceConfig.ACalibrationFactorsAMPG1[channelIndex];
                                data.BCalibrationFactorAmp = deviceConfig.BCalibrationFactorsAMPG1[channelIndex];
                                break;
                            case Gain_Level_Enum.G1:
                                data.ACalibrationFactorAOP = deviceConfig.ACalibrationFactorsAOPG2[channelIndex];
                                data.BCalibrationFactorAOP = deviceConfig.BCalibrationFactorsAOPG2[channelIndex];
                                data.ACalibrationFactorAmp = deviceConfig.ACalibrationFactorsAMPG2[channelIndex];
                                data.BCalibrationFactorAmp = deviceConfig.BCalibrationFactorsAMPG2[channelIndex];
                                sircFilter = deviceConfig.SIRCFilterGain[3 * channelIndex + 1];
                                break;
                            case Gain_Level_Enum.G2:
                                data.ACalibrationFactorAOP = deviceConfig.ACalibrationFactorsAOPG3[channelIndex];
                                data.BCalibrationFactorAOP = deviceConfig.BCalibrationFactorsAOPG3[channelIndex];
                                data.ACalibrationFactorAmp = deviceConfig.ACalibrationFactorsAMPG3[channelIndex];
                                data.BCalibrationFactorAmp = deviceConfig.BCalibrationFactorsAMPG3[channelIndex];
                                sircFilter = deviceConfig.SIRCFilterGain[3 * channelIndex + 2];
                                break;
                        }
                    }
                    else
                    {
                        // Electrical channels use one filter per channel, and AOP is not set for
                        // them.
                        sircFilter = deviceConfig.SIRCFilterElectrical[channelIndex];
                    }

                    for (int i = 0; i < sircFilter.Length; i++)
                    {
                        data.SircImpulse.Add(sircFilter[i]);
                    }

                    // The channel's DCA filter is copied for both optical and electrical channels.
                    for (int i = 0; i < deviceConfig.DCAFilter[channelIndex].Length; i++)
                    {
                        data.DcaImpulse.Add(deviceConfig.DCAFilter[channelIndex][i]);
                    }

                    // The archive is built in memory and copied to disk only once it is complete,
                    // so a serialization failure creates no file.
                    using (MemoryStream uncompressedFileStream = new MemoryStream())
                    {
                        // leaveOpen is true, so the memory stream survives disposal of the
                        // archive. Disposing the archive at the end of this block writes the ZIP
                        // central directory, which must happen before the copy below for the file
                        // to be a valid ZIP.
                        using (ZipArchive archive = new ZipArchive(uncompressedFileStream, ZipArchiveMode.Create, true))
                        {
                            // The archive holds a single entry, data.xml, containing the
                            // XmlSerializer output for SimulationData.
                            using (Stream zipEntryStream = archive.CreateEntry("data.xml").Open())
                            {
                                using (StreamWriter writer = new StreamWriter(zipEntryStream))
                                {
                                    System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(SimulationData));
                                    xmlSerializer.Serialize(writer, data);
                                }
                            }
                        }

                        using (FileStream compressedFileStream = new FileStream(path, FileMode.Create))
                        {
                            // Rewinds the memory stream, which sits at its end after writing, so
                            // CopyTo starts from the first byte; FileMode.Create replaces any
                            // existing file.
                            uncompressedFileStream.Seek(0, SeekOrigin.Begin);
                            uncompressedFileStream.CopyTo(compressedFileStream);
                        }
                    }
                }
                return true;
            }

            // The dialog opens on the desktop with the cleaned name; cancelling writes nothing and
            // the method still returns true.
            if (saveFileDailog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string path = saveFileDailog.FileName;
                string ext = Path.GetExtension(path);
                // The .xdsim extension is matched case-insensitively, as in automatic mode.
                if (ext.ToUpper().Equals(".xdsim".ToUpper()))
                {
                    DeviceConfiguration deviceConfig = App.Context.DSODevice.ConfigurationData;
                    // This matches the automatic path.
                    SimulationData data = new SimulationData()
                    {
                        SamplesPerBit = deviceConfig.samplesPerBit,
                        WaveformCount = deviceConfig.phaseShifterSlices,
                        PatternLength = deviceConfig.PatternLength,
                        LineRate = deviceConfig.LineRate,
                        InputFrequency = deviceConfig.InputFrequency,
                        SamplingFrequency = deviceConfig.SamplingFrequency,
                        isSSPRQ = deviceConfig.IsSSPRQ,
                        BoardId = (uint)deviceConfig.DeviceID,
                        SignalCoding = deviceConfig.SignalCoding,
                        UsePhaseShifter = deviceConfig.UsePhaseShifter,
                        IsOptical = deviceConfig.IsOptical[channelIndex],
                        TiaGain = deviceConfig.GainLevel,
                        isPNQDoubled = deviceConfig.IsPNQDoubled,
                        AnalogBandwidth = deviceConfig.AnalogBandwidth[0] / 1e9,
                        HardwareRevision = deviceConfig.HardwareRevision,
                        FirmwareRevision = deviceConfig.FirmwareRevision,
                        FPGAFirmwareRevision = deviceConfig.FPGAFirmwareRevision,
                        SircReferenceRate = deviceConfig.SIRCReferenceRate[channelIndex],
                    };

                    data.ACalibrationFactor = deviceConfig.ACalibrationFactors[channelIndex];
                    data.BCalibrationFactor = deviceConfig.BCalibrationFactors[channelIndex];
                    data.VRMS = deviceConfig.GetCurrentVrmsGain(channelIndex);

                    double[] y = sd.GetNativeYValues();
                    for (int i = 0; i < sd.xPattern.Length; i++)
                    {
                        data.Samples.Add(new Fenlato.DSO.DotNet.Sample() { X = sd.xPattern[i], Y = y[i] });
                    }

                    double[] sircFilter = new double[0];
                    if (deviceConfig.IsOptical[channelIndex])
                    {
                        data.AOP = (double)deviceConfig.AOP[channelIndex];
                        switch (deviceConfig.GainLevel)
                        {
                            case Gain_Level_Enum.G0:
                                sircFilter = deviceConfig.SIRCFilterGain[3 * channelIndex];
                                data.ACalibrationFactorAOP = deviceConfig.ACalibrationFactorsAOPG1[channelIndex];
                                data.BCalibrationFactorAOP = deviceConfig.BCalibrationFactorsAOPG1[channelIndex];
                                data.ACalibrationFactorAmp = deviceConfig.ACalibrationFactorsAMPG1[channelIndex];
                                data.BCalibrationFactorAmp = deviceConfig.BCalibrationFactorsAMPG1[channelIndex];
                                break;
                            case Gain_Level_Enum.G1:
                                data.ACalibrationFactorAOP = deviceConfig.ACalibrationFactorsAOPG2[channelIndex];
                                data.BCalibrationFactorAOP = deviceConfig.BCalibrationFactorsAOPG2[channelIndex];
                                data.ACalibrationFactorAmp = deviceConfig.ACalibrationFactorsAMPG2[channelIndex];
                                data.BCalibrationFactorAmp = deviceConfig.BCalibrationFactorsAMPG2[channelIndex];
                                sircFilter = deviceConfig.SIRCFilterGain[3 * channelIndex + 1];
                                break;
                            case Gain_Level_Enum.G2:
                                data.ACalibrationFactorAOP = deviceConfig.ACalibrationFactorsAOPG3[channelIndex];
                                data.BCalibrationFactorAOP = deviceConfig.BCalibrationFactorsAOPG3[channelIndex];
                                data.ACalibrationFactorAmp = deviceConfig.ACalibrationFactorsAMPG3[channelIndex];
                                data.BCalibrationFactorAmp = deviceConfig.BCalibrationFactorsAMPG3[channelIndex];
                                sircFilter = deviceConfig.SIRCFilterGain[3 * channelIndex + 2];
                                break;
                        }
                    }
                    else
                    {
                        sircFilter = deviceConfig.SIRCFilterElectrical[channelIndex];
                    }

                    for (int i = 0; i < sircFilter.Length; i++)
                    {
                        data.SircImpulse.Add(sircFilter[i]);
                    }

                    for (int i = 0; i < deviceConfig.DCAFilter[channelIndex].Length; i++)
                    {
                        data.DcaImpulse.Add(deviceConfig.DCAFilter[channelIndex][i]);
                    }

                    using (MemoryStream uncompressedFileStream = new MemoryStream())
                    {
                        using (ZipArchive archive = new ZipArchive(uncompressedFileStream, ZipArchiveMode.Create, true))
                        {
                            using (Stream zipEntryStream = archive.CreateEntry("data.xml").Open())
                            {
                                using (StreamWriter writer = new StreamWriter(zipEntryStream))
                                {
                                    System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(SimulationData));
                                    xmlSerializer.Serialize(writer, data);
                                }
                            }
                        }

                        using (FileStream compressedFileStream = new FileStream(path, FileMode.Create))
                        {
                            uncompressedFileStream.Seek(0, SeekOrigin.Begin);
                            uncompressedFileStream.CopyTo(compressedFileStream);
                        }
                    }
                }
                else if (ext.Equals(".csv"))
                {
                    // Only a lowercase .csv reaches this branch, because this Equals is
                    // case-sensitive; other extensions write nothing. Each line is "x, y" from
                    // xPattern and yValues rather than the native values used for .xdsim,
                    // formatted in the current culture. yValues must be at least as long as
                    // xPattern.
                    using (StreamWriter writer = new StreamWriter(path))
                    {
                        for (int i = 0; i < sd.xPattern.Length; i++)
                        {
                            writer.WriteLine(sd.xPattern[i].ToString() + ", " + sd.yValues[i].ToString());
                        }
                    }
                }
            }
            return true;
        }

        #region [2024-10-23 - IEEE Files]
        /// <summary>
        /// Asks for a .s21 path and writes one line per entry: key, magnitude in dB and phase,
        /// separated by commas. It returns false only when the dialog is cancelled. Magnitude
        /// becomes 20 × log10(|S21|), so 0.5 gives about -6.02 and 0 gives negative infinity.
        /// Complex.Phase is in radians, and lines follow the dictionary's enumeration order, which
        /// is not sorted by key.
        /// </summary>
        public static bool SaveS21(Dictionary<double, Complex> s21Data)
        {
            var saveFileDailog = new System.Windows.Forms.SaveFileDialog();
            saveFileDailog.Filter = "S-Parameter Data (*.s21)|*.s21";
            saveFileDailog.FileName = "S-Parameter Data";
            saveFileDailog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            if (saveFileDailog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                using (StreamWriter writer = new StreamWriter(saveFileDailog.FileName))
                {
                    foreach(var values in s21Data)
                    {
                        writer.WriteLine(values.Key.ToString() + ',' + (20 * Math.Log10(values.Value.Magnitude)).ToString() + ','+ values.Value.Phase.ToString());
                    }
                }

                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion [2024-10-23 - IEEE Files]

        /// <summary>
        /// Display names for measurement items. The names are not unique: UIOneZero and UIOneZero2
        /// share "One &amp; Zero", the two zero-BER eye amplitude items share "Eye Amplitude", and
        /// UINoise and OFF_SIGNAL_NOISE share "Noise", so a lookup by name is ambiguous. A
        /// duplicate key here would make this initializer throw when Common is first used.
        /// </summary>
        public static Dictionary<MeasurementItemUI, string> MeasurementsMapping = new Dictionary<MeasurementItemUI, string>()
        {
            { MeasurementItemUI.UIPattern_TFall, "Pattern Fall Time" },
            { MeasurementItemUI.UIPattern_TRise, "Pattern Rise Time" },
            { MeasurementItemUI.UIPattern_Post_Emphasis_Height, "Pattern Post Emphasis Height" },
            { MeasurementItemUI.UIPattern_Pre_Emphasis_Height, "Pattern Pre Emphasis Height" },
            { MeasurementItemUI.UIPattern_Post_Emphasis_Width, "Pattern Post Emphasis Width" },
            { MeasurementItemUI.UIPattern_Pre_Emphasis_Width, "Pattern Pre Emphasis Width" },
            { MeasurementItemUI.UIPattern_VMA, "Pattern VMA" },
            { MeasurementItemUI.UIPattern_VRMS, "Pattern VRMS" },
            { MeasurementItemUI.UIPattern_Jitter, "Pattern Jitter" },
            { MeasurementItemUI.UIPattern_transition_time, "Pattern Transition Time" },
            { MeasurementItemUI.UITopBase, "Top & Base" },
            { MeasurementItemUI.UIMinMax, "Min & Max" },
            { MeasurementItemUI.UIPtoP, "Peak to Peak" },
            { MeasurementItemUI.UIJitter, "Jitter" },
            { MeasurementItemUI.UIOMA, "OMA" },
            { MeasurementItemUI.UIVMA, "VMA" },
            { MeasurementItemUI.UIEyeSkews, "Eye Skews" },
            { MeasurementItemUI.UIRLM, "RLM" },
            { MeasurementItemUI.UIESMW, "ESMW" },
            { MeasurementItemUI.UIISI, "ISI" },
            { MeasurementItemUI.UINoise,"Noise" },
            { MeasurementItemUI.UIOneZero,"One & Zero" },
            { MeasurementItemUI.UIOneZero2,"One & Zero" },
            { MeasurementItemUI.UITDECQ,"TDECQ" },
            { MeasurementItemUI.UITDEC,"TDEC" },
            { MeasurementItemUI.UISNR,"SNR" },
            { MeasurementItemUI.UIVEC,"VEC" },
            { MeasurementItemUI.UIVrms, "V rms" },
            { MeasurementItemUI.UIVEO,"VEO" },
            { MeasurementItemUI.UIAOP, "AOP" },
            { MeasurementItemUI.UIER, "Extinction Ratio" },
            { MeasurementItemUI.UICrossingpct, "Crossing Percentage" },
            { MeasurementItemUI.UIEyeAmplitudeZeroBER, "Eye Amplitude" },
            { MeasurementItemUI.UIEyeAmplitudeZeroBER2, "Eye Amplitude" },
            { MeasurementItemUI.UIRiseTime, "Rise Time" },
            { MeasurementItemUI.UIFallTime, "Fall Time" },
            { MeasurementItemUI.UIOuterOMA, "Outer OMA" },
            { MeasurementItemUI.UIOuterVMA, "Outer VMA" },
            { MeasurementItemUI.UIEyeHeight, "Eye Height" },
            { MeasurementItemUI.VerticalEyeOpening, "Eye Height(V)"},
            { MeasurementItemUI.UIEyeHeightBER, "Eye Height BER" },
            { MeasurementItemUI.UIEyeWidth, "Eye Width" },
            { MeasurementItemUI.UIEyeWidthV, "Eye Width(V)" },
            { MeasurementItemUI.UISNDR, "SNDR" },
            { MeasurementItemUI.UIEyeWidthBER, "Eye Width BER" },
            { MeasurementItemUI.UIEyeMask, "Eye Mask Measurement: "},

            // Add IEEE Measurements mapping
            { MeasurementItemUI.IEEE_3DB_POINT_AVG, "3 dB Point" },
            { MeasurementItemUI.IEEE_LOSS_AT_NYQUIST_FREQ_AVG, "Loss at Nyquist" },
            { MeasurementItemUI.OFF_SIGNAL_DJ_RJ, "DJ & RJ" },
            { MeasurementItemUI.OFF_SIGNAL_NOISE, "Noise" },
            { MeasurementItemUI.OPEN_EYE_AMPLITUDE, "Open Eye MSA" }
        };

        /// <summary>
        /// Colors exist only for the eight pattern measurements listed, so indexing with any other
        /// item throws KeyNotFoundException. Items that belong together share a color:
        /// post-emphasis height and width, pre-emphasis height and width, and fall time with
        /// jitter.
        /// </summary>
        public static Dictionary<MeasurementItemUI, System.Windows.Media.Color> MeasurementColor = new Dictionary<MeasurementItemUI, System.Windows.Media.Color>()
        {
            { MeasurementItemUI.UIPattern_TFall, System.Windows.Media.Color.FromRgb(0, 255, 0) },
            { MeasurementItemUI.UIPattern_Jitter, System.Windows.Media.Color.FromRgb(0, 255, 0) },
            { MeasurementItemUI.UIPattern_TRise, System.Windows.Media.Color.FromRgb(255, 0, 0) },
            { MeasurementItemUI.UIPattern_Post_Emphasis_Height, System.Windows.Media.Color.FromRgb(0, 95, 247) },
            { MeasurementItemUI.UIPattern_Post_Emphasis_Width, System.Windows.Media.Color.FromRgb(0, 95, 247) },
            { MeasurementItemUI.UIPattern_Pre_Emphasis_Height, System.Windows.Media.Color.FromRgb(165, 0, 247) },
            { MeasurementItemUI.UIPattern_Pre_Emphasis_Width, System.Windows.Media.Color.FromRgb(165, 0, 247) },
            { MeasurementItemUI.UIPattern_VMA, System.Windows.Media.Color.FromRgb(252, 105, 0) }
        };

        /// <summary>
        /// Status text for the four capture states; any other CaptureStatus value has no entry.
        /// </summary>
        public static Dictionary<CaptureStatus, string> CaptureStatusToStringDic = new Dictionary<CaptureStatus, string>()
        {
            {CaptureStatus.Ready, "Ready" },
            {CaptureStatus.Acquiring, "Acquiring" },
            {CaptureStatus.Stopped, "Stopped" },
            {CaptureStatus.Error, "Error"}
        };

        /// <summary>
        /// Status brushes keyed like CaptureStatusToStringDic: green when ready, red on error, and
        /// gray while acquiring or stopped. The predefined Brushes instances are frozen and cannot
        /// be modified.
        /// </summary>
        public static Dictionary<CaptureStatus, System.Windows.Media.Brush> CaptureStatusToColorDic = new Dictionary<CaptureStatus, System.Windows.Media.Brush>()
        {
            {CaptureStatus.Ready, System.Windows.Media.Brushes.Green },
            {CaptureStatus.Acquiring, System.Windows.Media.Brushes.Gray },
            {CaptureStatus.Stopped, System.Windows.Media.Brushes.Gray },
            {CaptureStatus.Error, System.Windows.Media.Brushes.Red}
        };
    }
}
