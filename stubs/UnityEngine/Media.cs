// Stand-in for the Unity engine's audio, video, networking and navigation modules
// (UnityEngine.Audio, UnityEngine.Video, UnityEngine.Networking, UnityEngine.AI).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Audio
{
    /// <summary>A mixer asset whose exposed float parameters can be set and read.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> _exposed;

        public AudioMixer(string name, params string[] exposedParameters)
        {
            this.name = name;
            _exposed = exposedParameters.ToDictionary(p => p, p => 0f);
        }

        public bool SetFloat(string name, float value)
        {
            if (!_exposed.ContainsKey(name))
                return false;
            _exposed[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => _exposed.TryGetValue(name, out value);
    }
}

namespace UnityEngine.Video
{
    /// <summary>A clip asset: only its length is known.</summary>
    public class VideoClip : Object
    {
        public VideoClip(string name, double length)
        {
            this.name = name;
            this.length = length;
        }

        public double length { get; }
    }

    public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }

    /// <summary>Plays its clip in game time, raises loopPointReached at the clip's end and plays on.</summary>
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler loopPointReached;

        VideoClip _clip;
        public VideoClip clip
        {
            get => _clip;
            set
            {
                _clip = value;
                time = 0;
            }
        }

        public double time { get; set; }
        public bool isPlaying { get; private set; }
        public VideoAudioOutputMode audioOutputMode { get; set; }

        /// <summary>
        /// Both of these audio-routing methods do nothing in this stub, whereas in Unity they
        /// switch tracks on or off and route them to an AudioSource.
        /// </summary>
        public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }

        /// <summary>
        /// Playback starts at once here, with no prepare step, whereas Unity prepares the clip
        /// before it starts playing.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
            Debug.Log($"[VideoPlayer] playing {_clip?.name}");
        }

        void Update()
        {
            if (!isPlaying || _clip == null)
                return;
            time += Time.deltaTime;
            if (time >= _clip.length)
            {
                time = 0;
                loopPointReached?.Invoke(this);
                Debug.Log($"[VideoPlayer] playing {_clip?.name}");
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    /// <summary>A GET done for real over HTTP.</summary>
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly string _url;

        UnityWebRequest(string url) { _url = url; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        // The shared HttpClient holds the connections, so a request has nothing of its own to release.
        public void Dispose() { }

        public Result result { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            Task.Run(async () =>
            {
                try
                {
                    var response = await _client.GetAsync(_url);
                    downloadHandler.text = await response.Content.ReadAsStringAsync();
                    result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                    error = response.IsSuccessStatusCode ? null : $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
                }
                catch (Exception e)
                {
                    result = Result.ConnectionError;
                    error = e is InvalidOperationException || e is UriFormatException ? "Cannot resolve destination host" : e.Message;
                }
                op.isDone = true;
            });
            return op;
        }
    }
}

namespace UnityEngine.AI
{
    /// <summary>
    /// This agent is empty and never moves anything, whereas Unity's NavMeshAgent steers its object
    /// along the navigation mesh.
    /// </summary>
    public class NavMeshAgent : Behaviour { }
}
