/*
 * Whenever this object starts while a TutorialUICollector exists, its widgets are darkened and its
 * colliders disabled like the rest of the screen.
 */
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
        public class MidTutorialAddition : MonoBehaviour
        {
                private void Start()
                {
                        if (TutorialUICollector.Instance != null)
                        {
                                TutorialUICollector.Instance.DisableAndDarkenRecursively(gameObject);
                        }
                }
        }
}
