// Stand-in for UnityScript's runtime array (UnityScript.Lang.Array), only what the scripts call.
namespace UnityScript.Lang
{
    public class Array
    {
        readonly object[] items;
        public Array(params object[] items) { this.items = items; }
        public string Join(string separator) { return string.Join(separator, items); }
    }
}
