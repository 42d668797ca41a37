namespace com.mirifen.fw.core {

    /// <summary>
    /// An object that takes commands and its params as serialized strings.
    /// </summary>
    public interface ISerializable {
        void ExecuteCmd(string cmd, string serializedParams);
        void SetParams(string serializedParams);
        string GetParams();
    }

}
