/*
 * Draws two markers that circle a tutorial target, in a scene loaded on top of the current one.
 * Create stores the step item in a static field and loads the scene. Start, in the loaded scene,
 * copies the tracer size, shape and offsets and finds the camera by name, then replaces any
 * previous instance by destroying that instance's scaled root. Each Update projects the target to
 * screen space, converts that into the tracer camera's world space, and puts both markers at
 * opposite points on a rectangle or ellipse chosen by progress.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.UI
{
    public class TutorialUITracer : MonoBehaviour
    {
        private const string SCENE_NAME = "TutorialTracer";

        public GameObject ScaledRoot;
        public Camera TracerCamera;
        public GameObject TracerA, TracerB;

        public float screenCenterX;
        public float screenCenterY;

        public float offsetX;
        public float offsetY;

        public float width;
        public float height;

        public bool isRectangluar;

        public float progress;
        public float progressSpeed = 0.25f;

        public bool RefreshHalfMeasurements;

        /// <summary>
        /// The reciprocal of the root's x scale, applied to both axes to turn world positions into
        /// the root's local units; a root scale of 0.5 gives a factor of 2.
        /// </summary>
        private float rootScale;
        private float halfWidth;
        private float halfHeight;

        private Camera targetCamera;

        private bool firstTime = true;

        public static TutorialUITracer Instance
        {
            get
            {
                return instance;
            }
        }

        private static TutorialUITracer instance;

        /// <summary>
        /// Static so that Start on the instance in the newly loaded scene can read the item passed
        /// to Create; the most recent Create call wins.
        /// </summary>
        private static TutorialBaseStepItem target;

        public static void Create(TutorialBaseStepItem pTarget)
        {
            target = pTarget;

            Application.LoadLevelAdditive(SCENE_NAME);
        }

        private void Start()
        {
            rootScale = 1 / ScaledRoot.transform.localScale.x;

            if (target != null)
            {
                width = target.TracerWidth;
                height = target.TracerHeight;
                isRectangluar = target.isRectangularTracer;

                offsetX = target.TracerXOffset;
                offsetY = target.TracerYOffset;

                // The loop does not stop at the first match, so if several cameras share the name,
                // the last one wins; with no match, targetCamera stays null.
                foreach (Camera cam in Camera.allCameras)
                {
                    if (cam.name == target.CameraName)
                    {
                        targetCamera = cam;
                    }
                }
            }

            // Half sizes are cached here and only recomputed when RefreshHalfMeasurements is set,
            // so later changes to width or height need that flag.
            halfWidth = width / 2;
            halfHeight = height / 2;

            if (instance != null) instance.Dispose();
            instance = this;
        }

        private void Update()
        {
            if (RefreshHalfMeasurements)
            {
                halfWidth = width / 2;
                halfHeight = height / 2;
                RefreshHalfMeasurements = false;
            }

            // Without a target camera, screenCenterX and screenCenterY keep their inspector
            // values.
            if (targetCamera != null)
            {
                Vector3 positionOnScreen = targetCamera.WorldToScreenPoint(target.ItemRoot.transform.position);

                screenCenterX = positionOnScreen.x;
                screenCenterY = positionOnScreen.y;
            }

            Vector3 screenPos = TracerCamera.ScreenToWorldPoint(new Vector3(screenCenterX, screenCenterY, 0));
            screenPos = new Vector3(screenPos.x * rootScale + offsetX, screenPos.y * rootScale + offsetY, 0);

            Vector3 posA, posB;
            if (isRectangluar)
            {
                // Distance along the perimeter, walked from the bottom-left corner up, along the
                // top, down and back along the bottom. With width 4, height 2 and progress 0.5:
                // totalLength is 6, which lands in the third branch with subProg 0, so the marker
                // sits at (2, 1), the top-right corner.
                float totalLength = (width * 2 + height * 2) * progress;
                float subProg = 0.0f;
                float stepX = 0, stepY = 0;

                if (totalLength < height)
                {
                    subProg = totalLength / height;
                    stepX = -halfWidth;
                    stepY = -halfHeight + (height * subProg);
                }
                else if (totalLength < width + height)
                {
                    subProg = (totalLength - height) / width;
                    stepX = -halfWidth + (width * subProg);
                    stepY = halfHeight;
                }
                else if (totalLength < height * 2 + width)
                {
                    subProg = (totalLength - width - height) / height;
                    stepX = halfWidth;
                    stepY = halfHeight - (height * subProg);
                }
                else
                {
                    subProg = (totalLength - height * 2 - width) / width;
                    stepX = halfWidth - (width * subProg);
                    stepY = -halfHeight;
                }

                posA = screenPos + new Vector3(stepX, stepY, 0);
                // B mirrors A through the centre, so the two markers stay on opposite sides.
                posB = screenPos + new Vector3(-stepX, -stepY, 0);
            }
            else
            {
                // Progress 0 puts A at the top (0, halfHeight) and 0.25 at the right (halfWidth,
                // 0), so it moves clockwise.
                posA = screenPos + new Vector3(halfWidth * Mathf.Sin(progress * Mathf.PI * 2), halfHeight * Mathf.Cos(progress * Mathf.PI * 2), 0);
                posB = screenPos + new Vector3(halfWidth * (-Mathf.Sin(progress * Mathf.PI * 2)), halfHeight * (-Mathf.Cos(progress * Mathf.PI * 2)), 0);
            }

            TracerA.transform.localPosition = posA;
            TracerB.transform.localPosition = posB;

            // The modulo keeps progress in [0, 1), so the default speed of 0.25 completes one lap
            // every 4 seconds.
            progress = (progress + (progressSpeed * Time.deltaTime)) % 1;

            // The markers are switched on only after their first placement.
            if (firstTime)
            {
                TracerA.SetActive(true);
                TracerB.SetActive(true);

                firstTime = false;
            }
        }

        public void Dispose()
        {
            Destroy(instance.ScaledRoot);
        }
    }
}
