/*
 * A scene component that lets each placed location report the team set for it in the Unity
 * inspector.
 */
using UnityEngine;

namespace JALVEDOR.ZenriTia.FightClub
{
    public class BaseLocation : MonoBehaviour {
        [SerializeField] private FightClubConsts.Team team;

        public BaseLocation() {
        }

        public FightClubConsts.Team GetTeam() {
            return team;
        }
    }
}
