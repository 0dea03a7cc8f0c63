// Stand-in for Unity Standard Assets' BlurOptimized image effect (UnityStandardAssets.ImageEffects), with the
// project's screenshot hook: while enabled on the camera, takePhoto = true makes the next frame raise
// screenShootDone with a blank screen-sized Texture2D.
using System;
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
        public bool takePhoto;
        public event Action<Texture2D> screenShootDone;

        void Update()
        {
            if (!takePhoto) return;
            takePhoto = false;
            var shot = new Texture2D(Screen.width, Screen.height);
            Debug.Log("[BlurOptimized] screenshot " + Screen.width + "x" + Screen.height);
            if (screenShootDone != null) screenShootDone(shot);
        }
    }
}
