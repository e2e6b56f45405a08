/*
 * Plain data for one capture-mode entry; its setters raise no change notification, so bindings
 * miss later edits.
 */
using System.Windows.Media;

namespace DSOGen3.Sections
{
    public class CaptureModeModel
    {
        public string Name { get; set; }

        public bool IsChecked { get; set; }

        public ImageSource Flag { get; set; }
    }
}
