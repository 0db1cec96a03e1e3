using System;
using UnityEngine;
using System.Threading.Tasks;

namespace Vuplex.WebView {
    /// <summary>
    /// Log level for Chromium's internal logs, e.g. Debug.Log, Debug.LogWarning, and
    /// Debug.LogError. Note that Chromium only writes logs to disk on
    /// Android, and so for other platforms Debug.Log and Debug.LogWarning
    /// will not show anything unless the application is running in debug mode.
    /// However, Debug.LogError always works for all platforms if using the default console message
    /// handling provided with Vuplex 3D WebView.
    /// </summary>
    public enum ChromiumLogLevel {
        /// <summary>
        /// Values are implicit, 0 to 5 in declared order. Unity stores enum fields as integers, so
        /// inserting or reordering members changes the meaning of saved settings.
        /// </summary>
        Verbose,
        /// <summary>
        /// Corresponds to Debug.Log.
        /// </summary>
        Info,
        /// <summary>
        /// Corresponds to Debug.LogWarning.
        /// </summary>
        Warning,
        /// <summary>
        /// Corresponds to Debug.LogError.
        /// </summary>
        Error,
        /// <summary>
        /// Keeps value 4, between Error and Disabled, so a numeric comparison ranks it above Error.
        /// </summary>
        Fatal,
        /// <summary>
        /// Disables logging.
        /// </summary>
        Disabled
    }

    /// <summary>
    /// Level for a console message sent to WebViewPrefab.ConsoleMessage.
    /// </summary>
    public enum ConsoleMessageLevel {
        /// <summary>
        /// Values are set explicitly and are not in severity order: Error is 1, but Warning is 3.
        /// Comparing the numbers does not rank severity. Keep each value fixed, because renumbering
        /// changes any stored or serialized level.
        /// </summary>
        Debug = 0,
        Error = 1,
        /// <summary>
        /// Log is numerically above Error, so filter by member, not by range.
        /// </summary>
        Log = 2,
        Warning = 3
    }

    /// <summary>
    /// Determines mouse drag behavior.
    /// </summary>
    public enum DragMode {
        /// <summary>
        /// Drag to scroll.
        /// </summary>
        DragToScroll,
        /// <summary>
        /// Drag within page to create click & drag gestures.
        /// </summary>
        DragWithinPage,
        /// <summary>
        /// Completely disables mouse dragging.
        /// </summary>
        Disabled
    }

    /// <summary>
    /// Type of input field within the web page that has focus, if any.
    /// See also: IWithInputFieldFocused.FocusedInputFieldTypeChanged
    /// </summary>
    public enum FocusedInputFieldType {
        /// <summary>
        /// A text input field has focus.
        /// </summary>
        Text,
        /// <summary>
        /// No input field has focus.
        /// </summary>
        None
    }

    /// <summary>
    /// Cookie manager interface for desktop or mobile native apps.
    /// </summary>
    public interface ICookieManager  {

        /// <summary>
        /// Deletes cookies corresponding to the specified URL and cookie name, returning a task that indicates
        /// whether any cookies were deleted. You can pass `null` for the `cookieName`
        /// parameter to delete all cookies for the specified URL. Note that `url` arguments are checked with
        /// each cookie's its domain.
        /// <br/><br/>
        /// Example:
        /// <code>
        /// _cookieManager.DeleteCookies("https://google.com", "cookieName");
        /// </code>
        /// </summary>
        System.Threading.Tasks.Task<bool> DeleteCookies(string url, string cookieName = null);

        /// <summary>
        /// Gets cookies corresponding to the specified URL and cookie name, returning a task that provides
        /// the cookies.
        /// Don't specify a URL, i.e. you can pass `null` or an empty string for the URL parameter,
        /// to get all cookies.
        /// You can pass `null` for the `cookieName` parameter to get all cookies
        /// for the specified URL.
        /// Note that `url` arguments are checked with each cookie's its domain.
        /// <br/><br/>
        /// Example:
        /// <code>
        /// _cookieManager.GetCookies("https://google.com", "cookieName");
        /// </code>
        /// </summary>
        System.Threading.Tasks.Task<Vuplex.WebView.Cookie[]> GetCookies(string url, string cookieName = null);

        /// <summary>
        /// Sets a cookie, returning a task that indicates whether the cookie was set.
        /// Note that calling SetCookie for a cookie whose name already exists for its domain will update
        /// the existing cookie instead of creating a new cookie.
        /// <br/><br/>
        /// Example:
        /// <code>
        /// var cookie = new Cookie();
        /// cookie.Name = "cookieName";
        /// cookie.Domain = "google." + domain; // This specifies that the cookie will also be sent for e.g. www.google.org.
        /// cookie.Path = "/bar";
        /// cookie.Value = "Value2";
        /// cookie.Expires = DateTime.Now.AddYears(1).ToUnixTimeSeconds();
        /// _cookieManager.SetCookie(cookie);
        /// </code>
        /// </summary>
        System.Threading.Tasks.Task<bool> SetCookie(Cookie cookie);
    }
}
