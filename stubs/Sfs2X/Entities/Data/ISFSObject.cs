// Stand-in for the SmartFoxServer 2X C# client API: the typed key/value container of requests and answers.
namespace Sfs2X.Entities.Data
{
    /// <summary>
    /// This stub declares only some typed getters and setters, while the SmartFoxServer 2X
    /// ISFSObject also has others, such as GetShort and GetFloat.
    /// </summary>
    public interface ISFSObject
    {
        bool ContainsKey(string key);
        bool IsNull(string key);
        string[] GetKeys();
        int Size();

        void PutNull(string key);
        void PutUtfString(string key, string value);
        void PutInt(string key, int value);
        void PutLong(string key, long value);
        void PutDouble(string key, double value);
        void PutBool(string key, bool value);
        void PutByte(string key, byte value);
        void PutSFSObject(string key, ISFSObject value);
        void PutSFSArray(string key, ISFSArray value);

        string GetUtfString(string key);
        int GetInt(string key);
        long GetLong(string key);
        double GetDouble(string key);
        bool GetBool(string key);
        byte GetByte(string key);
        ISFSObject GetSFSObject(string key);
        ISFSArray GetSFSArray(string key);

        string ToJson();
    }
}
