/*
 * Wraps an integer network identifier that Unity can serialize, either drawn at random or given by
 * the caller, and compares instances by that integer alone.
 */
using UnityEngine;

namespace Oblerio {
    [System.Serializable]
    public class NetUid {

        [SerializeField, HideInInspector]
        private int val;

        public NetUid() {
            val = new System.Random().Next();
        }

        public NetUid(int uid) {
            // A negative argument is stored negated, so -5 becomes 5, and zero stays zero.
            this.val = uid > 0 ? uid : -uid;
        }

        public int Value { get { return val; }}

        public override bool Equals(object obj) {
            if (obj is NetUid) {
                return (obj as NetUid).val == this.val;
            }
            return false;
        }

        public override string ToString() {
            return Value.ToString();
        }
    }
}
