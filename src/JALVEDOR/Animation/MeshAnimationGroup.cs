/*
 * Holds the named animations of one model that share UVs and triangles, plus their frame rate and
 * bone names. The constructor starts a coroutine that builds one MeshAnimation per entry, waiting
 * for the end of the frame after each, and sets IsLoaded once all are built.
 */
using System.Collections;
using System.Collections.Generic;
using JALVEDOR.Animation.Data;
using JALVEDOR.Util;
using UnityEngine;
using Object = UnityEngine.Object;

namespace JALVEDOR.Animation
{
    /// <summary>
    /// Container for several mesh animations that use the same topology and are combined into the same texture.
    /// </summary>
    public class MeshAnimationGroup
    {    
        #region Fields

        private Dictionary<string, MeshAnimation> animations;    
        
        #endregion

        #region Properties
        
        public float Fps { get; private set; }

        public float FrameLength { get; private set; }

        public string ModelName {get; private set; }

        public bool IsLoaded {get; private set; }
        
        public string[] BoneNames { get; private set; }
        

        #endregion

        #region Construction methods

        public MeshAnimationGroup(MeshAnimationGroupData pData) {
            this.Fps = pData.Fps;
            // Seconds per frame, e.g. 30 fps gives about 0.033 s.
            this.FrameLength = 1f/this.Fps;
            this.ModelName = pData.ModelName;
            this.IsLoaded = false;
            this.BoneNames = pData.BoneNames;

            // StartCoroutine runs the builder at once up to its first yield, so the dictionary
            // exists when the constructor returns and holds at most one animation; with no
            // animations, IsLoaded is already true.
            MonoBehaviourUtility.Instance.StartCoroutine(this.BuildAnimations(pData.UV, pData.Triangles, pData.Animations));    
        }

        public float GetAnimationLength(string pName) {
            MeshAnimation anim = this.animations[pName];
            // Frames times frame length, e.g. 60 frames at 30 fps is 2 s; an unknown name throws,
            // unlike GetAnimation, which returns null.
            return anim.FrameCount * this.FrameLength;
        }

        private IEnumerator BuildAnimations(Vector2[] pUV, int[] pTriangles, Dictionary<string, MeshAnimationData> pAnimations) 
        {
            this.animations = new Dictionary<string, MeshAnimation>();   
            foreach (KeyValuePair<string, MeshAnimationData> entry in pAnimations) {

                var animation = new MeshAnimation(pUV, pTriangles, entry.Value);

                this.animations.Add(entry.Key, animation);
                yield return new WaitForEndOfFrame();
            }    
            
            this.IsLoaded = true;            
            
            yield return null;
        }

        public MeshAnimation GetAnimation(string pAnimName) {
            if (this.animations.ContainsKey(pAnimName)) {
                return this.animations[pAnimName];
            }
            return null;
        }

        public string LogAnimationNames() {    
            string output = string.Empty;
            foreach (string anim in this.animations.Keys) {
                // Each name is followed by a space.
                output += anim + " ";
            }
            return output;
        }
        
        #endregion
    }
}
