/*
 * Exposes a hero's base stats through IAttributeProvider. A static array lists the four supported
 * attributes, and GetAttribute reads the matching HeroData field. Numeric stats pass through an
 * int cast before being returned as float, and damage susceptibility is fixed at 1.
 */
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.Skill
{
    public class HeroAttributeProvider : IAttributeProvider
    {
        public HeroData heroData;
        /// <summary>
        /// Built once by the static constructor and shared by all instances, so every caller gets
        /// the same array.
        /// </summary>
        private static AttributeType[] attributeTypeArray;

        /// <summary>Initializes a new instance of the <see cref="HeroAttributeProvider"/> class.</summary>
        /// <param name="pHeroData">HeroData to provide the heroes information.</param>
        public HeroAttributeProvider(HeroData pHeroData)
        {
            this.heroData = pHeroData;
        }

        #region IAttributeProvider implementations
        /// <see cref="IAttributeProvider.GetAvailableAttributes"/>
        public AttributeType[] GetAvailableAttributes()
        {
            return attributeTypeArray;
        }

        static HeroAttributeProvider()
        {
            attributeTypeArray = new[] 
			{  
				AttributeType.AttackingPower,
				AttributeType.AttackInterval,
				AttributeType.DamageSusceptibility,
				AttributeType.MovingSpeed,
			};
        }
		
        /// <see cref="IAttributeProvider.GetAttribute"/>
        public float GetAttribute(AttributeType pAttributeType)
        {
            // Any attribute not handled by a case below is returned as 0.
            float value = 0.0f;

            switch (pAttributeType)
            {
                case AttributeType.AttackingPower:
                    // The int cast drops any fractional part, so an attack of 12.7 would be
                    // returned as 12.
                    value = (int)this.heroData.Attack;
                    break;

                case AttributeType.AttackInterval:
                    value = (int)this.heroData.AttackSpeed;
                    break;

                case AttributeType.DamageSusceptibility:
                    // soldier attributes are normally multiplied, so damage susceptibility is always 1x
                    value = 1.0f;
                    break;

                case AttributeType.MovingSpeed:
                    value = (int)this.heroData.MoveSpeed;
                    break;

            }

            return value;
        }
        #endregion
    }
}
