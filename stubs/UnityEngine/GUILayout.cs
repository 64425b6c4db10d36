// Part of the Unity engine stand-in: UnityEngine.GUILayout (immediate-mode GUI; nothing is drawn and nothing is clicked).
namespace UnityEngine
{
    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) => false;
        /// <summary>
        /// Returns the text unchanged; Unity returns it with the user's edits.
        /// </summary>
        public static string TextField(string text, params GUILayoutOption[] options) => text;
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static GUILayoutOption Width(float width) => new GUILayoutOption(GUILayoutOption.Type.fixedWidth, width);
    }

    public sealed class GUILayoutOption
    {
        internal enum Type { fixedWidth }
        internal readonly Type type;
        internal readonly object value;

        internal GUILayoutOption(Type type, object value) { this.type = type; this.value = value; }
    }
}
