// Stand-in for the SmartFoxServer 2X C# client API: the ordered list container of requests and answers.
// Enumerating it yields the elements themselves (an SFSObject element can be taken as ISFSObject).
using System.Collections;

namespace Sfs2X.Entities.Data
{
    public interface ISFSArray : IEnumerable
    {
        int Size();
        void AddSFSObject(ISFSObject value);
        ISFSObject GetSFSObject(int index);
        string ToJson();
    }
}
