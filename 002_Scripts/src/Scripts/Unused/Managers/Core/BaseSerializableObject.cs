/*
 * Base component for objects driven by string commands with string-serialized parameters.
 * Subclasses handle commands in ExecuteCmd. RelayCmd passes a command up to the parent set through
 * SetSerializableParent, so a child can report events to the object that owns it.
 */
using UnityEngine;

namespace com.mirifen.fw.core {
    public abstract class BaseSerializableObject : MonoBehaviour {
        public BaseSerializableObject _parentSerializableObj;

        // Debugging
        public bool _debugEnabled;

        protected abstract void InitObject();

        public abstract void ExecuteCmd(string cmd, string serializedParams = "");

        public abstract void SetParams(string serializedParams);

        public abstract string GetParams();

        /// <summary>
        /// Logs only when _debugEnabled is set, and AppDebug prints only in development builds or
        /// the editor; serializedParams is not included in the output.
        /// </summary>
        protected void TraceCmd(string cmd, string traceType, string serializedParams) {
            if (_debugEnabled) {
                AppDebug.Log(transform.name + " " + traceType + " : " + cmd);
            }
        }

        public void RelayCmd(string cmd, string serializedParams = "") {
            TraceCmd(cmd, "OBJ_RELAY", serializedParams);

            // With no parent, the command is only traced and then dropped.
            if (_parentSerializableObj != null) {
                _parentSerializableObj.ExecuteCmd(cmd, serializedParams);
            }
        }

        /// <summary>
        /// Sets the serializable parent.
        /// This is used to relay execution comments to the parent object
        /// </summary>
        /// <param name="parentSerializableObj">Parent serializable object.</param>
        public void SetSerializableParent(BaseSerializableObject parentSerializableObj) {
            _parentSerializableObj = parentSerializableObj;
        }
    }
}  // end com.mirifen.fw.core
