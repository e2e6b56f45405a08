// Stand-in for the framework's docking manager.
using Syncfusion.Windows.Tools.Controls;

namespace ML
{
    public class MLDockingManager : DockingManager
    {
    }
}
