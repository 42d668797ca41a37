// Stand-in for the SmartFoxServer 2X C# client API: the client's view of its buddy list (SmartFox.BuddyManager).
using System.Collections.Generic;

namespace Sfs2X.Entities.Managers
{
    /// <summary>
    /// Keeps only a flat buddy list, unlike the client API's manager, which also tracks buddy
    /// groups and the user's own state.
    /// </summary>
    public class SFSBuddyManager
    {
        private readonly List<Buddy> _buddies = new List<Buddy>();

        public List<Buddy> BuddyList
        {
            get
            {
                return new List<Buddy>(_buddies);
            }
        }

        public bool ContainsBuddy(string name)
        {
            return GetBuddyByName(name) != null;
        }

        public Buddy GetBuddyByName(string name)
        {
            foreach (Buddy buddy in _buddies)
            {
                if (buddy.Name == name)
                {
                    return buddy;
                }
            }
            return null;
        }

        internal void SetBuddies(IEnumerable<Buddy> buddies)
        {
            _buddies.Clear();
            _buddies.AddRange(buddies);
        }

        internal void Clear()
        {
            _buddies.Clear();
        }
    }
}
