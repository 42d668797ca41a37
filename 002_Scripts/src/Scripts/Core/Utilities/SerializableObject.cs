/*
 * An empty serializable object. Awake calls an InitObject that does nothing, commands and params
 * are ignored, and GetParams always returns an empty string.
 */
using com.mirifen.fw.core;
using UnityEngine;

public class SerializableObject : BaseSerializableObject {

    private void Awake() {
        InitObject();
    }

    protected override void InitObject() {

    }

    public override void ExecuteCmd(string cmd, string serializedParams) {

    }

    public override void SetParams(string serializedParams) {
        if (serializedParams != string.Empty) {
        }
    }

    #region PUBLIC

    public override string GetParams() {
        return string.Empty;
    }

    #endregion

}
