// Stand-in for the SmartFoxServer 2X C# client API: a room on the server.
namespace Sfs2X.Entities
{
    public class Room
    {
        public Room(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; private set; }

        public string Name { get; private set; }

        public override string ToString()
        {
            return "[Room: " + Name + ", Id: " + Id + "]";
        }
    }
}
