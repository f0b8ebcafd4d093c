/*
 * Shows five damage values, one per armor class, each in its own row that a press toggles. Set
 * formats all five values without changing which rows are visible. Each press handler toggles its
 * own row and hides the other four, so after any press at most one row is visible.
 */
using System;

using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
    public class UnitDamageInfo : MonoBehaviour
    {
        /// <summary>
        /// Marked Serializable so each row's root, text entry and label can be set in the
        /// Inspector.
        /// </summary>
        [Serializable]
        private class DamageItem
        {
            [SerializeField]
            private GameObject Root;
            [SerializeField]
            private int TextEntry;
            [SerializeField]
            private UILabel TextLabel;

            public void Set(int pValue)
            {
                TextLabel.text = TextHelper.GetFormattedText(TextEntry,pValue);
            }

            public void Toggle()
            {
                // Flips the root's current active state, so two presses show the row and then hide
                // it.
                NGUITools.SetActive(Root,!Root.activeSelf);
            }

            public void Hide()
            {
                NGUITools.SetActive(Root,false);
            }
        }
    
        [SerializeField]
        private DamageItem LightArmor;
        [SerializeField]
        private DamageItem MediumArmor;
        [SerializeField]
        private DamageItem HeavyArmor;
        [SerializeField]
        private DamageItem BuildingArmor;
        [SerializeField]
        private DamageItem HeroArmor;
    
        /// <summary>
        /// The arguments map in order to light, medium, heavy, building and hero armor.
        /// </summary>
        public void Set(int a,int b,int c,int d,int e)
        {
            LightArmor.Set(a);
            MediumArmor.Set(b);
            HeavyArmor.Set(c);
            BuildingArmor.Set(d);
            HeroArmor.Set(e);
        }

        private void Hide(DamageItem ItemA,DamageItem ItemB,DamageItem ItemC,DamageItem ItemD)
        {
            ItemA.Hide();
            ItemB.Hide();
            ItemC.Hide();
            ItemD.Hide();
        }

        public void OnLightArmorPress()
        {
            // The row is toggled first and the others are hidden after. Pressing Medium while
            // Light is open shows Medium and closes Light.
            LightArmor.Toggle();
            Hide(MediumArmor,HeavyArmor,BuildingArmor,HeroArmor);
        }

        public void OnMediumArmorPress()
        {
            MediumArmor.Toggle();
            Hide(LightArmor,HeavyArmor,BuildingArmor,HeroArmor);
        }

        public void OnHeavyArmorPress()
        {
            HeavyArmor.Toggle();
            Hide(LightArmor,MediumArmor,BuildingArmor,HeroArmor);
        }

        public void OnBuildingArmorPress()
        {
            BuildingArmor.Toggle();
            Hide(LightArmor,MediumArmor,HeavyArmor,HeroArmor);
        }

        public void OnHeroArmorPress()
        {
            HeroArmor.Toggle();
            Hide(LightArmor,MediumArmor,HeavyArmor,BuildingArmor);
        }
    }
}
