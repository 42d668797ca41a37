/*
 * Serializable pair of public Action and Data strings, both empty after construction, suited to
 * JsonUtility round trips.
 */
namespace JalraNix
{
    [System.Serializable]
    public class SerializedData
    {
        #region Constructors
        public SerializedData()
        {
            Action = string.Empty;
            Data = string.Empty;
        }
        #endregion


        public string Action;
        public string Data;
    }
}
