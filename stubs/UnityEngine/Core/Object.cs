// Stand-in for UnityEngine.Object: names, Unity's null for destroyed objects, Instantiate, Destroy, DestroyImmediate and Find*.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Object
    {
        private static int nextInstanceId;
        /// <summary>
        /// IDs here count up from 1 for every object. Unity gives objects created at run time
        /// negative instance IDs.
        /// </summary>
        private readonly int instanceId = ++nextInstanceId;
        internal bool destroyed;
        private string objectName;

        public string name
        {
            get => objectName ?? (this is Component c && !ReferenceEquals(c.gameObject, null) ? c.gameObject.name : "");
            set { if (this is Component c && !ReferenceEquals(c.gameObject, null)) c.gameObject.name = value; else objectName = value; }
        }

        public int GetInstanceID() => instanceId;

        /// <summary>
        /// This stub prints only the short type name, as in "Player (Camera)". Unity's ToString
        /// gives the full type name in the parentheses, as in "Player (UnityEngine.Camera)".
        /// </summary>
        public override string ToString() => $"{name} ({GetType().Name})";

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

        public override int GetHashCode() => instanceId;

        // Instantiate clones the whole GameObject tree of the original, remapping references inside the clone.
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, true, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)Cloner.Clone(original, parent, worldPositionStays, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Cloner.Clone(original, null, true, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)Cloner.Clone(original, parent, true, position, rotation);

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        // Destroys at once instead of at the end of the frame (what the editor uses outside play mode).
        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Any object in a hierarchy marks its root as persistent here. Unity only keeps root
            // GameObjects, or components on them, and logs a warning for anything else.
            if (go != null) go.transform.root.gameObject.persistent = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectOfType<T>(false);

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
            => (T)Engine.FindObjects(typeof(T), includeInactive).FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
            => Engine.FindObjects(typeof(T), includeInactive).Cast<T>().ToArray();

    }
}
