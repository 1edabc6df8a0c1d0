// Stands in for UnityEngine.WWW with no network: a request is done at once and its texture is a blank Texture2D of the size
// that the URL asks for (width/height in the query, else 128).
using System.Collections;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public class WWW : IEnumerator
    {
        readonly string url;

        public WWW(string url)
        {
            this.url = url;
        }

        public Texture2D texture
        {
            get { return new Texture2D(Size("width"), Size("height")); }
        }

        // With no network a request never fails.
        public string error { get { return null; } }

        int Size(string name)
        {
            var match = Regex.Match(url ?? "", "[?&]" + name + "=(\\d+)");
            return match.Success ? int.Parse(match.Groups[1].Value) : 128;
        }

        // Yielded in a coroutine, it is finished at once.
        object IEnumerator.Current { get { return null; } }
        bool IEnumerator.MoveNext() { return false; }
        void IEnumerator.Reset() { }
    }
}
