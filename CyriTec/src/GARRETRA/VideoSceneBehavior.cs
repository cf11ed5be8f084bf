using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GARRETRA
{
    /// <summary>
    /// Processes a list of VideoObjects.
    /// </summary>
    public class VideoSceneBehavior : GARRETRAMonoBehaviour
    {
        /// <summary>
        /// The delay before each video is started in seconds.
        /// </summary>
        [TooltipAttribute("The delay before each video is started in seconds.")]
        public float videoPlayDelay = 1f;

        /// <summary>
        /// A list of game objects that have the video object component.
        /// </summary>
        [TooltipAttribute("A list of game objects that have the video object component.")]
        public List<VideoObject> videoObjects = new List<VideoObject>();

        /// <summary>
        /// Hidden on awake, then shown exactly while the current video is paused.
        /// </summary>
        [TooltipAttribute("A gameobject that gets activated as the current video gets paused.")]
        public GameObject activateOnPause;

        /// <summary>
        /// None unless set in the inspector.
        /// </summary>
        [SerializeField]
        private KeyCode pauseKey;

        /// <summary>
        /// The level string that is to be loaded after showing all videos.
        /// </summary>
        [TooltipAttribute("The level string that is to be loaded after showing all videos.")]
        public string nextLevel = string.Empty;

        [SerializeField]
        private KeyCode skipKey = KeyCode.Escape;

        private VideoObject _curVideo;

        /// <summary>
        /// The coroutine starts here, but each video only starts after videoPlayDelay.
        /// </summary>
        protected override void onAwake()
        {
            base.onAwake();

            if (activateOnPause != null)
                activateOnPause.SetActive(false);

            StartCoroutine(playVideos());
        }

        private void Update()
        {
            // Null until the coroutine assigns the first video.
            if (_curVideo == null) return;

            if (Input.GetKeyDown(pauseKey))
            {
                _curVideo.pausePlay();

                if (activateOnPause != null)
                    activateOnPause.SetActive(_curVideo.isPaused());
            }

            // A paused movie is not playing, so it cannot be skipped until it is resumed.
            if (_curVideo.skipable && _curVideo.isPlaying() &&
                Input.GetKeyDown(skipKey))
            {
                _curVideo.skip();
            }
        }

        private IEnumerator playVideos()
        {
            // With an empty list, the loop is skipped and the next level loads at once.
            foreach (var vO in videoObjects)
            {
                // - Stop the video playing right now, if there is a current video left
                if (_curVideo != null) _curVideo.stop();

                // - Copy the current video, because we are about to play the next one
                _curVideo = vO;

                // - Wait for the desired video play delay
                yield return new WaitForSeconds(videoPlayDelay);

                // - Start playing the video (no loop)
                _curVideo.start();

                // - Wait until the current video finished playing or is skiped
                while (_curVideo != null && _curVideo.isFinished() == false)
                {
                    // Polled every 0.25 s, so the end of a video is noticed up to 0.25 s late. A
                    // movie that failed to start counts as finished at the first check.
                    yield return new WaitForSeconds(0.25f);
                }
            }

            Debug.Log("All videos done! Moving to next scene...");

            // Null here only when the list is empty.
            if (_curVideo != null)
            {
                _curVideo.stop();
            }
            else
            {
                Debug.LogWarning("There was no current video in the video scene behavior found, could it be that the list is not set correctly?");
            }

            // - Switch to the next level
            this.toNextLevel();
        }

        private void toNextLevel()
        {
            // - Only load a new level if the string is set
            if (this.nextLevel != string.Empty)
            {
                // An empty nextLevel loads nothing and the scene stays open.
                Application.LoadLevel(this.nextLevel);
            }
        }
    }
}
