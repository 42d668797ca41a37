// Stand-in for the SmartFoxServer 2X C# client API: a user logged in to the server.
namespace Sfs2X.Entities
{
    public class User
    {
        private readonly bool _isGuest;

        public User(int id, string name, bool isGuest)
        {
            Id = id;
            Name = name;
            _isGuest = isGuest;
        }

        public int Id { get; private set; }

        public string Name { get; private set; }

        public bool IsGuest()
        {
            return _isGuest;
        }

        /// <summary>
        /// Every non-guest counts as standard here. SmartFoxServer also has moderators and admins,
        /// who are neither guests nor standard users.
        /// </summary>
        public bool IsStandardUser()
        {
            return !_isGuest;
        }

        public override string ToString()
        {
            return "[User: " + Name + ", Id: " + Id + "]";
        }
    }
}
