// Stand-in for the framework's IP address box.
using System.Windows.Controls;

namespace ML
{
    public class MLIPTextBox : TextBox
    {
        public void SetIp(string ip)
        {
            Text = ip;
        }

        public string GetIp()
        {
            return Text;
        }
    }
}
