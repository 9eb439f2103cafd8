namespace UnityEngine { public partial class Sprite : Object { } }
