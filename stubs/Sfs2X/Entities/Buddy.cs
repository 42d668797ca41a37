// Stand-in for the SmartFoxServer 2X C# client API: an entry of the user's buddy list.
namespace Sfs2X.Entities
{
    public class Buddy
    {
        public Buddy(string name, bool isOnline)
        {
            Name = name;
            IsOnline = isOnline;
        }

        public string Name { get; private set; }

        public bool IsOnline { get; internal set; }

        public override string ToString()
        {
            return "[Buddy: " + Name + ", online: " + IsOnline + "]";
        }
    }
}
