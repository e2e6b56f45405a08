/*
 * Keeps the device's enabled-channel mask in App.Context.DSODevice.ConfigurationData and offers it
 * two ways: as a 16-bit mask and as a bool array where element i stands for bit i. Reading the
 * array rebuilds it from the device mask. Setting the array packs it back into a mask and writes
 * it to the device through the private EnabledChannel setter.
 */
using System;
using System.Configuration;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using DSOGen3.UserControls;
using DSOGen3.Validations;
using DSOGraphManager;
using MLFrameWork;
using ML;
using Syncfusion.UI.Xaml.TreeView;
using Syncfusion.UI.Xaml.TreeView.Engine;
using DSOGen3;


namespace DSOGen3
{
    public static class ConfigurationSettings
    {
        private static ushort _enabledChannel = 1;
        public static ushort EnabledChannel
        {
            get
            {
                // The getter reads the device configuration directly, so _enabledChannel is only a
                // copy of the last value written.
                return App.Context.DSODevice.ConfigurationData.EnabledChannels;
            }
            private set
            {
                _enabledChannel = value;
                App.Context.DSODevice.ConfigurationData.EnabledChannels = _enabledChannel;
            }
        }
        private static bool[] _enabledChannels = new bool[16];
        public static bool[] EnabledChannels
        {
            get
            {
                // Bit i is tested with 2^i, so a mask of 5 (binary 101) marks channels 0 and 2
                // true. The same array instance is refilled and returned on every read.
                for (ushort i = 0; i < _enabledChannels.Length; i++)
                    _enabledChannels[i] = (((ushort)Math.Pow(2, i) & EnabledChannel) != 0);
                return _enabledChannels;
            }
            set
            {
                _enabledChannels = value;
                ushort temp = 0;
                // Element i becomes bit i; any element at index 16 or above is lost when the
                // shifted value is cast to ushort.
                for (ushort i = 0; i < _enabledChannels.Length; i++)
                    temp |= (ushort)((_enabledChannels[i] ? 1 : 0) << i);
                EnabledChannel = temp;
            }
        }

    }
}
