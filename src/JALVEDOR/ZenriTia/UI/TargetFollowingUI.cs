/*
 * Base behaviour for HUD widgets that track a world object. It keeps the target, the cameras, the
 * HUD size and the offsets in a TargetFollowingUIData that a TargetFollowingUIManagerBase uses to
 * place the widget. SetToStageTarget fills that data and asks the manager for an immediate
 * placement. After that, Update registers the data for a group update whenever the target or
 * camera transform has moved, then runs the OnUpdate hook for subclasses.
 */
using UnityEngine;

using JALVEDOR.ZenriTia.Battle;

namespace JALVEDOR.ZenriTia.UI
{
    public class TargetFollowingUI : MonoBehaviour
    {

        public class TargetFollowingUIData
        {
            public Camera targetsCamera;
            public Transform target;
            public Transform cachedTransform;
            public float hudWidth;
            public float hudHeight;

            public Vector3 spaceOffsets;
            public Vector2 screenOffsets;
            public TargetFollowingZoomProperties zoomProperties;

            public bool isDisposed;


            public TargetFollowingUIData()
            {
            }

            /// <summary>
            /// hudHeight is twice the UI scale, and hudWidth scales it by the UI camera's aspect;
            /// for example, scale 1 on a 1024x768 camera gives height 2 and width about 2.67.
            /// </summary>
            public void SetData(Camera pTargetsCamera, Camera pUICamera, Transform pTarget, Transform pCacheTransform, float pUIScale)
            {
                targetsCamera = pTargetsCamera;
                target = pTarget;
                cachedTransform = pCacheTransform;

                isDisposed = false;

                hudHeight = pUIScale * 2;
                // Both pixel sizes are ints, so one is cast to float to keep the fractional
                // aspect ratio. For example, 1920/1080 gives about 1.78.
                hudWidth = hudHeight * ((float)pUICamera.pixelWidth / pUICamera.pixelHeight);
            }

            public void SetOffsets(float pX3D, float pY3D, float pZ3d, float pX2D, float pY2D)
            {
                spaceOffsets = new Vector3(pX3D, pY3D, pZ3d);
                screenOffsets = new Vector3(pX2D, pY2D);
            }

            public bool HasTarget()
            {
                return target != null;
            }

            public bool IsTargetEnabled()
            {
                return HasTarget() && target.gameObject.activeInHierarchy;
            }

            /// <summary>
            /// Uses Transform.hasChanged, which Unity sets on any transform change and leaves set
            /// until it is cleared; target and camera must be non-null.
            /// </summary>
            public bool HasChanged()
            {
                return target.hasChanged || targetsCamera.transform.hasChanged;
            }

            /// <summary>
            /// Clears both flags so that only later movement counts as a change.
            /// </summary>
            public void ResetChanged()
            {
                targetsCamera.transform.hasChanged = false;
                target.hasChanged = false;
            }

            /// <summary>
            /// After this call HasTarget returns false, which stops Update from registering the
            /// data.
            /// </summary>
            public void Dispose()
            {
                targetsCamera = null;
                target = null;
                cachedTransform = null;

                isDisposed = true;
            }

        }

        protected TargetFollowingUIManagerBase manager;

        protected float SpaceOffsetX;
        protected float SpaceOffsetY;
        protected float SpaceOffsetZ;

        protected float ScreenOffsetX;
        protected float ScreenOffsetY;

        /// <summary>
        /// Subclasses can clear this to stop position updates; TargetFollowingStatus ties it to its
        /// health bar's visibility.
        /// </summary>
        protected bool isUpdatingPosition = true;

        protected TargetFollowingUIData followingData = new TargetFollowingUIData();

        public void SetToStageTarget(Transform pTarget, Camera pTargetsCamera, Camera pUICamera, float pUIScale, TargetFollowingUIManagerBase pManager)
        {
            manager = pManager;

            // Passes this widget's own transform as the cached transform and uses the offset
            // fields as they are at call time.
            followingData.SetData(pTargetsCamera, pUICamera, pTarget, transform, pUIScale);
            followingData.SetOffsets(SpaceOffsetX, SpaceOffsetY, SpaceOffsetZ, ScreenOffsetX, ScreenOffsetY);

            // Null when the object has no TargetFollowingZoomProperties component.
            followingData.zoomProperties = this.gameObject.GetComponent<TargetFollowingZoomProperties>();

            manager.UpdateSingleItem(followingData);
        }

        public void SetScale(float pUIScale)
        {
            transform.localScale = new Vector3(pUIScale, pUIScale, pUIScale);
        }

        protected void Update()
        {
            if (isUpdatingPosition)
            {
                // HasTarget is checked first because HasChanged reads the target's transform.
                if ( followingData.HasTarget() && followingData.HasChanged())
                {
                    manager.RegisterForGroupUpdate(followingData);
                }
            }

            OnUpdate();
        }

        protected virtual void OnUpdate()
        { 
        
        }

        protected virtual void OnDestroy()
        {
            followingData.Dispose();
        }
    }

}
