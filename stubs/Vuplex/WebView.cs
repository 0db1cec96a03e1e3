// Stand-in for Vuplex 3D WebView (Vuplex.WebView): a web view that shows its InitialUrl once enabled.
using UnityEngine;

namespace Vuplex.WebView
{
    public class Cookie
    {
    }

    public class WebViewPrefab : MonoBehaviour
    {
        public string InitialUrl { get; set; }
        public string Url { get; private set; }

        protected virtual void OnEnable()
        {
            if (string.IsNullOrEmpty(InitialUrl))
                return;
            Url = InitialUrl;
            Debug.Log($"[WebView] showing {Url}");
        }
    }
}
