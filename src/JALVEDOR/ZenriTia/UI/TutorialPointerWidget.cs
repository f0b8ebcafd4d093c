/*
 * Shows an animated pointer sprite while any tutorial listed in TutorialArray is in progress, and
 * destroys itself otherwise. A timer steps the sprite through a fixed frame sequence. A
 * subscription to the player's attacking army data destroys the widget once the available troops
 * fall by disapearAmount from the first count seen. OnDestroy disposes the timer and drops the
 * subscription.
 */
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Tutorial;
using JALVEDOR.Timers;
using JALVEDOR.DC;

using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
        public class TutorialPointerWidget : MonoBehaviour
        {
                private const string FX_SPRITENAME = "uifx_a";
                private const string FX_NUMBER_FORMAT = "D4";

                public float PointerSpeed;
                public UISprite fxSprite;
                public TutorialManager.GameTutorial[] TutorialArray;

                private Timer pointerTimer;

                private int fxFrame = 0;

                /// <summary>
                /// Frame numbers cycled in order; fxFrame indexes this array.
                /// </summary>
                int[] frames = { 0, 12, 19 };
                
                /// <summary>
                /// A value of -1 means no army count has been recorded yet.
                /// </summary>
                int startCount = -1;
                int disapearAmount = 3;
                
                DataContainer<PlayerAttackingArmySharedData> armyDataContainer;

                private void Start()
                {
                        bool pStart = false;
                        foreach ( var t in TutorialArray )
                        {
                                // True if any listed tutorial is in progress; an empty array
                                // leaves it false, and the widget is destroyed.
                                pStart = pStart || TutorialManager.Instance.IsTutorialInProgress ( t );
                        }
                        if ( pStart)
                        {
                                // PointerSpeed is handed to the timer that drives advanceFxSprite.
                                pointerTimer = new Timer(PointerSpeed);
                                pointerTimer.Elapsed += advanceFxSprite;

                                NGUITools.SetActive(fxSprite.gameObject, true);
                                
                                armyDataContainer = DataCenter.Instance.GetData<PlayerAttackingArmySharedData> ("JALVEDOR.SharedData.PlayerAttackingArmySharedData");
                                armyDataContainer.OnDataChanged += ArmyChangeHandler;
                        }
                        else
                                NGUITools.Destroy(gameObject);
                }
                
                void ArmyChangeHandler (PlayerAttackingArmySharedData pData)
                {
                        // The count adds each soldier quantity by id and level, plus one for each
                        // hero not marked as used.
                        int count = 0;
                        foreach ( var unit in pData.GetSoldierData() )
                        {
                                count += pData.GetSoldierQuantity(unit.Id, unit.Level);
                        }
                        foreach ( var hero in pData.GetHeroData() )
                        {
                                if ( !hero.isUsed )
                                {
                                        count++;
                                }
                        }
                        
                        // The first notification sets the baseline.
                        if ( startCount < 0 )
                        {
                                startCount = count;
                        }
                        
                        // With startCount 10 and disapearAmount 3, the widget is destroyed once
                        // count is 7 or less.
                        if ( count <= startCount - disapearAmount )
                        {
                                NGUITools.Destroy(gameObject);
                        }
                        
                }

                private void advanceFxSprite(Timer pTimer)
                {
                        // The name is the prefix plus a four-digit zero-padded frame number:
                        // fxFrame 1 gives frames[1] = 12, so the name is "uifx_a0012".
                        fxSprite.spriteName = FX_SPRITENAME + frames[fxFrame].ToString(FX_NUMBER_FORMAT);
                        fxSprite.MakePixelPerfect();
                        fxFrame++;
                        // Wraps the index back into range, so the sprite repeats 0, 12, 19.
                        while (fxFrame >= frames.Length)
                                fxFrame -= frames.Length;
                }

                #region MonoBehaviour

                private void OnDestroy()
                {
                        if (pointerTimer != null)
                        {
                                pointerTimer.Dispose();
                                pointerTimer = null;
                        }
                        // Only set when Start found a tutorial in progress.
                        if ( armyDataContainer != null )
                        {
                                armyDataContainer.OnDataChanged -= ArmyChangeHandler;
                        }
                }

                #endregion
        }
}
