using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

//Controls
using ML;
using Fenlato.DSO.DotNet.SystemFramework;
using DSOGen3.Sections;
using static Fenlato.DSO.DotNet.SystemFramework.MeasurementItem;
using DSOGen3.Measurements;
using DSOGen3.Factory;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;

namespace DSOGen3
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MLChromelessWindow, INotifyPropertyChanged
    {


    }
}
