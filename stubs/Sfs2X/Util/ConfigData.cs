// Stand-in for the SmartFoxServer 2X C# client API: the connection settings given to SmartFox.Connect.
namespace Sfs2X.Util
{
    public class ConfigData
    {
        public string Host { get; set; } = "127.0.0.1";
        public int Port { get; set; } = 9933;
        public int HttpsPort { get; set; } = 8443;
        public string Zone { get; set; }
        public bool Debug { get; set; }
    }
}
