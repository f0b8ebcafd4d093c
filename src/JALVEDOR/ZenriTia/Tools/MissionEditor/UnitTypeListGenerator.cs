/*
 * Builds one template HeroEntity for each distinct Mark in the game's hero data. A hero is skipped
 * when its UnFight is not zero or its HP is not above zero. When several heroes share a Mark, the
 * first accepted one in enumeration order wins.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.Tools.MissionEditor
{
    public static class UnitTypeListGenerator
    {
        public static List<HeroEntity> GetHeroTypes()
        {
            List<HeroEntity> heroEntities = new List<HeroEntity>();
            List<int>   adddedMarks = new List<int>();
            IEnumerable<HeroData> heroDataContainer = GameData.Instance.HeroData.GetHeroData();

            foreach (HeroData data in heroDataContainer)
            {
                bool shouldNotAddThisUnitData = adddedMarks.Contains(data.Mark);
                bool isNotUnSelectable        = data.UnFight == 0;
                bool canFight                 = data.HP > 0;
                

                if (!shouldNotAddThisUnitData && isNotUnSelectable && canFight)
                {
                    HeroEntity templateHero = GetTemplateHeroEntity(data);
                    heroEntities.Add(templateHero);
                    adddedMarks.Add(data.Mark);
                }
            }

            return heroEntities;
        }


        /// <summary>
        /// Creates a level-1 template with fixed defaults. The ushort cast on Skill1 is unchecked
        /// by default, so only its low 16 bits are kept.
        /// </summary>
        private static HeroEntity GetTemplateHeroEntity(HeroData type)
        {
            return new HeroEntity()
                 {
                     ServerIndexId = type.Id,
                     HeroID = type.Id,
                     Exp = type.Exp,
                     SkillExp = 0,
                     SkillId = (ushort)type.Skill1,
                     Lvl = 1,
                     TalentId = 1,
                     DeathEndTime = 0f,
                     HeroSiteID = 0,
                     HeroTowerID = 0,
                     Lock = false
                 };
        }
    }
}
