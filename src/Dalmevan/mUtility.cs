/*
 * Static helpers for a 2D Unity game: a cached main-camera lookup, random and range arithmetic,
 * shortcuts for frame rate, scene reload and PlayerPrefs, and camera-view geometry.
 * GetCameraBounds and AddColliderToCamera read the camera through MainCamera, and the collider is
 * built from those bounds, so both need a camera tagged as main in the scene.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Dalmevan
{
    public class mUtility
    {

        /// <summary>
        /// Filled on the first MainCamera read and reused afterwards.
        /// </summary>
        private static Camera mainCamera = null;

        public static Camera MainCamera
        {
            get
            {
                // Unity's null comparison also treats a destroyed camera as null, so after a scene
                // reload the camera is looked up again.
                if (null == mainCamera) { mainCamera = Camera.main;}
                return mainCamera;
            }
        }

        /// <summary>
        /// The integer overload of Random.Range excludes its upper bound, so this yields 0 or 1
        /// with even odds.
        /// </summary>
        public static bool TrueOrFalse() { return (UnityEngine.Random.Range(0, 2) == 1); }
        public static float RandomSign() { if (TrueOrFalse() == true ) { return 1f; } else { return -1f; }; }
        /// <summary>
        /// Linear mapping with no clamping. Example: ConvertRange(5, 0, 10) gives a scale of 0.1
        /// and returns 0.5, while a value of 15 would give 1.5.
        /// </summary>
        public static float ConvertRange(float valueToConvert, float originalStart, float originalEnd, float newStart = 0.0f, float newEnd = 1.0f)
        {
            float scale = (newEnd - newStart) / (originalEnd - originalStart);
            return newStart + ((valueToConvert - originalStart) * scale);
        }
        /// <summary>
        /// Absolute difference, so Interval(3, 8) and Interval(8, 3) both return 5.
        /// </summary>
        public static int Interval(int a, int b) { return Mathf.Max(a, b) - Mathf.Min(a, b); }
        public static float Interval(float a, float b) { return Mathf.Max(a, b) - Mathf.Min(a, b); }
        
        /// <summary>
        /// With decimals 2 the factor is 100, so an x of 1.2345 becomes Round(123.45) / 100 = 1.23.
        /// </summary>
        public static Vector2 AdjustPoint(Vector2 point, int decimals = 0)
        {
            float factor = Mathf.Pow(10, decimals); Vector2 res = point;
            res.x = Mathf.Round(res.x * factor) / factor; res.y = Mathf.Round(res.y * factor) / factor;
            return res;
        }

        public static void SetFrameRate(int frameRateValue = 60) { Application.targetFrameRate = frameRateValue; }
        public static void ReloadActiveScene() { SceneManager.LoadScene(SceneManager.GetActiveScene().name); }
        public static void SaveData() { PlayerPrefs.Save(); }
        public static void DeleteData() { PlayerPrefs.DeleteAll(); }

        public static Bounds GetCameraBounds()
        {
            // this function returns a Bounding Box (in World Space) representing the area in the world seen by the camera.
            // it uses the orthographic size and aspect to compute the box (so it will only work for orthographic camera)
            float aspect = (float) Screen.width / Screen.height;
            // Example: a 1920 by 1080 screen gives an aspect of about 1.78, and an orthographic
            // size of 5 gives a height of 10, so the box is about 17.8 by 10 world units centred
            // on the camera.
            float worldScreenHeight = MainCamera.orthographicSize * 2;
            return new Bounds(MainCamera.transform.position, new Vector3(worldScreenHeight * aspect, worldScreenHeight, 0));
        }

        public static void AddColliderToCamera(bool isTrigger = false, PhysicsMaterial2D material = null)
        {
            EdgeCollider2D edgeColl = MainCamera.gameObject.AddComponent<EdgeCollider2D>();
            edgeColl.sharedMaterial = material; edgeColl.isTrigger = isTrigger;

            // Extents are half the box size, and the points are local to the camera object, so the
            // outline moves with the camera.
            Vector3 camSize = GetCameraBounds().extents;
            
            // The first point is repeated at the end to close the edge into a rectangle around the
            // visible area.
            edgeColl.points = new Vector2[5]
            {
                new Vector2(-camSize.x, camSize.y), new Vector2(-camSize.x, -camSize.y),
                new Vector2(camSize.x, -camSize.y), new Vector2(camSize.x, camSize.y),
                new Vector2(-camSize.x, camSize.y)
            };

        }

    }
}
