/*
 * Plays a list of clips one after another on the attached VideoPlayer, wrapping back to the first
 * clip after the last. Awake routes the video's audio through the required AudioSource. Play
 * starts at clip 0 and hooks the end-of-clip event, whose handler advances the index and swaps in
 * the next clip.
 */
using UnityEngine;
using UnityEngine.Video;

namespace Quarara.JejuSport
{
    [RequireComponent(typeof(AudioSource))]
    [RequireComponent(typeof(VideoPlayer))]
    public class SequenceVideoPlayer : MonoBehaviour
    {
        [SerializeField]
        private VideoClip[] _videoClips;

        private VideoPlayer _videoPlayer;
        private int _playIndex = 0;


        public void Play()
        {
            _playIndex = 0;
            // With an empty list, no clip is assigned and no handler is hooked, so the player
            // starts with whatever clip it already holds.
            if (_videoClips.Length > 0)
            {
                _videoPlayer.clip = _videoClips[_playIndex];
                // Removed first, so calling Play again still advances the index once per clip end.
                _videoPlayer.loopPointReached -= OnLoopPointReached;
                _videoPlayer.loopPointReached += OnLoopPointReached;
            }
            _videoPlayer.Play();
        }

        void OnLoopPointReached(VideoPlayer player)
        {
            _playIndex++;
            // With three clips, the end of index 2 makes the index 3, which wraps back to 0.
            if (_playIndex >= _videoClips.Length)
            {
                _playIndex = 0;
            }

            _videoPlayer.clip = _videoClips[_playIndex];
        }

        void Awake()
        {
            _videoPlayer = GetComponent<VideoPlayer>();
            _videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
            // Audio track 0 is enabled and sent to the AudioSource that RequireComponent
            // guarantees.
            _videoPlayer.EnableAudioTrack(0, true);
            _videoPlayer.SetTargetAudioSource(0, GetComponent<AudioSource>());
        }
    }
}
