/*
 * Caps the frame rate at maxFPS on Awake. When shouldLimitFPS is set, it slows frames further
 * while nothing asks for updates. Callers mark string keys with NeedUpdates or NoUpdates. While
 * any key is true the idle deadline is pushed fpsDropDelay seconds ahead, and once it passes each
 * Update sleeps the main thread for sleeptTime milliseconds.
 */
namespace Fenlera
{
    using System.Collections.Generic;
    using System.Threading;
    using UnityEngine;

    [RequireComponent(typeof(Camera))]
    public class CameraController : MonoBehaviour
    {
        [SerializeField]
        private int maxFPS = 60;

        [SerializeField]
        private float fpsDropDelay = 15f;

        private float fpsDropTime;

        [SerializeField]
        private int sleeptTime = 25;

        [Tooltip("Should we limit the FPS when high framerate not required?")]
        [SerializeField]
        private bool shouldLimitFPS = true;

        protected void Awake()
        {
            Application.targetFrameRate = maxFPS;
        }

        protected void Update()
        {
            if (shouldLimitFPS)
            {
                // Object requesting update
                bool needUpdate = false;
                foreach (string key in updateRequests.Keys)
                {
                    if (updateRequests[key])
                    {
                        needUpdate = true;
                        break;
                    }
                }

                // If there was an update, reset our wait time.
                if (needUpdate)
                    fpsDropTime = Time.time + fpsDropDelay;
                // If there was no update, and our delay has elapsed, drop our fps,
                else if (Time.time > fpsDropTime)
                    Thread.Sleep(sleeptTime);
            }
        }

        /// <summary>
        /// Keys are never removed; NoUpdates just stores false.
        /// </summary>
        private Dictionary<string, bool> updateRequests = new Dictionary<string, bool>();

        public void NeedUpdates (string key)
        {
            updateRequests[key] = true;
        }

        public void NoUpdates (string key)
        {
            updateRequests[key] = false;
        }

        public void ShakeCamera()
        {
        }
    }
}
