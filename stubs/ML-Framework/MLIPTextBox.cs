// Stand-in for the framework's IP address box: a framework text box holding the address.
namespace ML
{
    public class MLIPTextBox : MLTextBox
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
