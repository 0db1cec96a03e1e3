using Vuplex.WebView;

namespace Quarara.JejuSport
{
    // The billboard's web view: it shows its InitialUrl (the stream) once its object is enabled.
    public class WebViewClick : WebViewPrefab
    {
    }
}
