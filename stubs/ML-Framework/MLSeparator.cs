// Stand-in for the framework's separator line.
using System.Windows.Controls;
using System.Windows.Media;

namespace ML
{
    public class MLSeparator : Separator
    {
        public Brush SeparatorColor
        {
            get { return Background; }
            set { Background = value; }
        }
    }
}
