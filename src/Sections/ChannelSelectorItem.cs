/*
 * Plain data pairing a channel name with whether it is enabled.
 */
namespace DSOGen3.Sections
{
    public class ChannelSelectorItem
    {
        public string Name { get; set; }

        public bool Enabled { get; set; }
    }
}
