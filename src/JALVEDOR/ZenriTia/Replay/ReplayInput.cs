/*
 * Plays recorded input back as an IBattleInput. A frame counter advanced by AdvanceFrame selects
 * the recorded acceleration, and ExecuteGroundCallbacks raises the drag and press events whose
 * recorded frame has been reached. Without input data it reports zero acceleration and raises
 * nothing.
 */
using UnityEngine;

using System;
using JALVEDOR.ZenriTia.Battle;

namespace JALVEDOR.ZenriTia.Replay
{
    public class ReplayInput : IBattleInput
    {
        public event Action<bool, Vector3> OnGroundPressed;
        public event Action<Vector3> OnGroundDragged;

        public Vector3 Acceleration {
            get {
                Vector3 acceleration = Vector3.zero;
                if (replayInputData != null) {
                    acceleration = replayInputData.GetAcceleration(currentFrameIndex);
                }
                return acceleration;
            }
        }

        private ReplayInputData replayInputData;
        /// <summary>
        /// currentFrameIndex is the frame being played, and the two next-index fields are cursors
        /// into the recorded lists, so each entry fires only once.
        /// </summary>
        private int currentFrameIndex;
        private int nextGroundPressedIndex;
        private int nextGroundDraggedIndex;

        public ReplayInput(ReplayInputData pReplayInput) {
            this.replayInputData = pReplayInput;
            currentFrameIndex = 0;
            nextGroundPressedIndex = 0;
            nextGroundDraggedIndex = 0;
        }

        public ReplayInput() : this (null) {}

        public void SuspendAttackDeployment(bool pSuspend) {}

        public void AdvanceFrame() {
            currentFrameIndex++;
        }

        /// <summary>
        /// Each list is read from its cursor up to the first entry with a later frame, so the lists
        /// must be in frame order. With drag frames 3, 4 and 7 at frame 5, the first two fire and
        /// the cursor moves to index 2. Drags fire before presses, and entries advance the cursor
        /// even when no handler is attached.
        /// </summary>
        public void ExecuteGroundCallbacks() {
            if (replayInputData != null) {
                int i = nextGroundDraggedIndex;
                for (; i < replayInputData.GroundDraggedDataList.Count; i++) {
                    ReplayInputData.GroundDraggedData data = replayInputData.GroundDraggedDataList[i];
                    if (data.Frame <= currentFrameIndex) {
                        if (OnGroundDragged != null) {
                            OnGroundDragged(data.Position.ToVector3());
                        }
                    } else {
                        break;
                    }
                }
                nextGroundDraggedIndex = i;

                i = nextGroundPressedIndex;
                for (; i < replayInputData.GroundPressedDataList.Count; i++) {
                    ReplayInputData.GroundPressedData data = replayInputData.GroundPressedDataList[i];
                    if (data.Frame <= currentFrameIndex) {
                        if (OnGroundPressed!= null) {
                            OnGroundPressed(data.IsDown, data.Position.ToVector3());
                        }
                    } else {
                        break;
                    }
                }
                nextGroundPressedIndex = i;
            }
        }
    }
}
