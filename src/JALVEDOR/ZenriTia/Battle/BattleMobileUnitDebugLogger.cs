/*
 * Records a text trace of one mobile unit's state machine and attributes while logging is switched
 * on, and writes it to a file on request. When logging is enabled it subscribes to the state
 * machine's EnteringState and StateLeft events, and each event appends a snapshot of the current
 * state and unit values to a shared StringBuilder. Other callers append free messages, buff
 * details or on-demand snapshots to the same buffer. Nothing is appended while logging is off, and
 * SaveDebugDataToFile writes the buffer only if logging is on at that moment.
 */
namespace JALVEDOR.ZenriTia.Battle {
    using System.IO;
    using System.Text;
    using System.Diagnostics;

    using UnityEngine;
    using JALVEDOR.StateMachine;

    using JALVEDOR.ZenriTia.SharedData;
    using JALVEDOR.ZenriTia.StateMachine;
    using JALVEDOR.DC;
    using JALVEDOR.ZenriTia.Skill;
    using JALVEDOR.ZenriTia.Buildings;
    using System;


    public class BattleMobileUnitDebugLogger {
        /// <summary>
        /// Labels which hook produced a saved snapshot; it is printed in the block's Moment line.
        /// </summary>
        enum DebugDataSaveMoment {
            BeforeEntering,
            AfterEntering,
            BeforeExiting,
            AfterExiting,
            External
        }


        private bool isLogging;
        private AbstractBattleMobileUnit mobileUnit;
        private StringBuilder debugStringBuilder;


        public BattleMobileUnitDebugLogger(AbstractBattleMobileUnit pMobileUnit) {
            this.mobileUnit = pMobileUnit;

            DataContainer<LoggingSettingsData> loggingSettingsPlug = DataCenter.Instance.GetData<LoggingSettingsData>(LoggingSettingsData.DEBUG_LOGGING);
            // Assigned through the property rather than the field so the setter subscribes the
            // event handlers; the field starts false, so a false setting changes nothing.
            this.IsLogging = loggingSettingsPlug.Data.ShouldLogMobileUnit;

            debugStringBuilder = new StringBuilder();
        }

        public bool IsLogging {
            get {
                return this.isLogging;
            }

            set {
                // Acting only on a real change keeps the handlers from being added twice, or
                // removed when they were never added.
                if (value != isLogging) {
                    this.isLogging = value;
                    UpdateStateChangeCallbacks();
                }
            }
        }

        private void UpdateStateChangeCallbacks() {
            if (this.isLogging) {
                this.mobileUnit.StateMachine.EnteringState += this.BeforeEnteringStateEventHandler;
                this.mobileUnit.StateMachine.StateLeft += this.AfterExitingStateEventHandler;
            } else {
                this.mobileUnit.StateMachine.EnteringState -= this.BeforeEnteringStateEventHandler;
                this.mobileUnit.StateMachine.StateLeft -= this.AfterExitingStateEventHandler;
            }
        }

        private void BeforeEnteringStateEventHandler(IState pState) {
            StateDebugData stateDebugData = GetDebugStateDataSnapshot();
            SaveStateDebugData(stateDebugData, DebugDataSaveMoment.BeforeEntering);
        }

        private void AfterExitingStateEventHandler(IState pState) {
            StateDebugData stateDebugData = GetDebugStateDataSnapshot();
            SaveStateDebugData(stateDebugData, DebugDataSaveMoment.AfterExiting);
        }

        public void SaveDebugDataToFile(string pFolder) {
            if (this.IsLogging) {
                // A unit named Heavy Trooper with id 7 writes to heavy_trooper_7.txt, and
                // File.CreateText replaces any existing file with that name.
                string fileName = mobileUnit.DebugName.ToLower().Replace(' ', '_') + "_" + mobileUnit.DebugId + ".txt";
                string filePath = Path.Combine(pFolder, fileName);
                StreamWriter file = File.CreateText(filePath);
                file.Write(debugStringBuilder.ToString());
                file.Close();
            }
        }

        public void FillDebugData(StateDebugData pDebugData) {
            // Unit fields are added only while logging, so a snapshot taken with logging off holds
            // only what the state itself filled in.
            if (this.IsLogging) {
                pDebugData.AddData("Debug Id", mobileUnit.DebugId.ToString());
                pDebugData.AddData("Health", mobileUnit.CurrentHealth.ToString());
                pDebugData.AddData("Attack Target", mobileUnit.AttackTargetType.ToString());
                pDebugData.AddData("Attack Interval", mobileUnit.AttackInterval.ToString());
                pDebugData.AddData("Range", mobileUnit.Range.ToString());
                pDebugData.AddData("Position", mobileUnit.PathFollower.CurrentTile.ToString());
            }
        }

        /// <summary>
        /// The Conditional attributes remove calls to this method from builds where neither
        /// LOG_MOBILE_UNIT nor UNITY_EDITOR is defined, and the message argument is then not even
        /// evaluated.
        /// </summary>
        [Conditional("LOG_MOBILE_UNIT")]
        [Conditional("UNITY_EDITOR")]
        public void LogDebugInfo(string pLogMsg) {
            if (IsLogging) {
                // Time is measured from the state machine's StartTimestamp; realtimeSinceStartup
                // is real time and ignores time scale.
                float timestamp = Time.realtimeSinceStartup - mobileUnit.StateMachine.StartTimestamp;
                debugStringBuilder.Append(timestamp);
                debugStringBuilder.Append(" - ");
                debugStringBuilder.Append(pLogMsg);
                debugStringBuilder.Append("\n");
            }
        }

        public void LogAttack(IAttackableEntity pEntity, Damage pDamage) {
            if (IsLogging) {
                AbstractBattleMobileUnit enemyUnit = null;
                BattleBuildingEntity enemyBuilding = null;

                if (pEntity is AbstractBattleMobileUnit) {
                    enemyUnit = (AbstractBattleMobileUnit)pEntity;
                } else if (pEntity is BattleBuildingEntity) {
                    enemyBuilding = (BattleBuildingEntity)pEntity;
                }
            }
        }

        public void LogBuffedAttributes() {
            if (IsLogging) {
                AttributeModifierCollection attributeModifierCollection = mobileUnit.AttributeModifier as AttributeModifierCollection;
                // Only a modifier that is an AttributeModifierCollection gets logged; any other
                // modifier type writes nothing.
                if (attributeModifierCollection != null) {
                    this.debugStringBuilder.Append("Attributes were buffed: \n");
                    this.debugStringBuilder.Append(attributeModifierCollection.GetDebugString());
                    this.debugStringBuilder.Append("\n");
                }
            }
        }

        public StateDebugData GetDebugStateDataSnapshot() {
            StateDebugData stateDebugData = null;

            // With no current state the snapshot is just titled None and has no unit fields.
            // Otherwise it is titled with the state's runtime class name, filled first by the
            // state and then by FillDebugData.
            if (mobileUnit.StateMachine.CurrentState != null) {
                stateDebugData = new StateDebugData(mobileUnit.StateMachine.CurrentState.GetType().Name);
                IDebugState debugableState = mobileUnit.StateMachine.CurrentState as IDebugState;
                debugableState.FillDebugStateData(stateDebugData);
                this.FillDebugData(stateDebugData);
            } else {
                stateDebugData = new StateDebugData("None");
            }

            return stateDebugData;
        }

        /// <summary>
        /// Lets outside code record a snapshot at any moment, labelled External.
        /// </summary>
        public void SaveStateDebugData() {
            if (IsLogging) {
                StateDebugData stateDebugData = GetDebugStateDataSnapshot();
                SaveStateDebugData(stateDebugData, DebugDataSaveMoment.External);
            }
        }

        /// <summary>
        /// Each block starts with a separator line and ends with the moment label, the snapshot's
        /// timestamp relative to the state machine start, and a blank line.
        /// </summary>
        private void SaveStateDebugData(StateDebugData pDebugData, DebugDataSaveMoment pMoment) {
            if (IsLogging) {
                debugStringBuilder.Append("\n#################################\n");
                debugStringBuilder.Append(pDebugData.ToString());
                debugStringBuilder.Append("\nMoment: ");
                debugStringBuilder.Append(pMoment.ToString());
                debugStringBuilder.Append("\n");
                debugStringBuilder.Append("Timestamp: ");
                debugStringBuilder.Append(pDebugData.Timestamp - mobileUnit.StateMachine.StartTimestamp);
                debugStringBuilder.Append("\n\n");
            }
        }
    }
}
