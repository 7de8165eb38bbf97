/*
 * Derives per-level animal stats and experience thresholds from base values in the Storage
 * singleton and growth factors in Constants. The status lookups fetch a base Status by enum index,
 * and the player and npc wrappers pass it to one of two level formulas: one for integer stats (Hp,
 * AttackPower), one for float stats (Stamina, BodyScale). Each stat grows linearly, adding base ×
 * factor once per level above 1.
 */
using UnityEngine;

namespace Rallaren
{
    public class Helper
    {
        public Helper()
        {
        }

        /// <summary>
        /// Casts the enum to an index, so the Storage arrays must follow the enum's declared order.
        /// </summary>
        public static Status GetPlayerStatus(PlayerAnimalType type)
        {
            return Storage.Get().statusPerPlayerAnimalType[(int)type];
        }

        public static Attack GetPlayerAttack(PlayerAnimalType type)
        {
            return Storage.Get().attackPerPlayerAnimalType[(int)type];
        }

        public static Status GetNpcStatus(NpcAnimalType type)
        {
            return Storage.Get().statusPerNpcAnimalType[(int)type];
        }

        /// <summary>
        /// Returns 0 for any stat type other than Hp or AttackPower; float stats go through
        /// GetStatusByLevelAsFloat.
        /// </summary>
        public static int GetStatusByLevelAsInt(Status status, StatusType statusType, int level)
        {
            int status_as_int = 0;

            switch (statusType) {
                case StatusType.Hp:
                    // The growth is truncated before it is added: hp 100 at level 3 gives 100 +
                    // (int)(200 × hpFactor), and level 1 gives the base hp.
                    status_as_int = status.hp + (int)(status.hp * Constants.hpFactor * (level - 1));
                    break;
                case StatusType.AttackPower:
                    status_as_int = status.attackPower + (int)(status.attackPower * Constants.attackPowerFactor * (level - 1));
                    break;
                default:
                    break;
            }

            return status_as_int;
        }

        public static float GetStatusByLevelAsFloat(Status status, StatusType statusType, int level)
        {
            float status_as_float = 0;

            switch(statusType)
            {
                case StatusType.Stamina:
                    status_as_float = status.stamina + status.stamina * Constants.staminaFactor * (level - 1);
                    break;
                case StatusType.BodyScale:
                    // Body scale grows by the Status's own bodyScaleFactor rather than a shared
                    // constant.
                    status_as_float = status.bodyScale + status.bodyScale * status.bodyScaleFactor * (level - 1);
                    break;
                default:
                    break;
            }

            return status_as_float;
        }

        public static int GetPlayerStatusByLevelAsInt(PlayerAnimalType type, StatusType statusType, int level)
        {
            return GetStatusByLevelAsInt(GetPlayerStatus(type), statusType, level);
        }

        public static float GetPlayerStatusByLevelAsFloat(PlayerAnimalType type, StatusType statusType, int level)
        {
            return GetStatusByLevelAsFloat(GetPlayerStatus(type), statusType, level);
        }

        public static int GetNpcStatusByLevelAsInt(NpcAnimalType type, StatusType statusType, int level)
        {
            return GetStatusByLevelAsInt(GetNpcStatus(type), statusType, level);
        }

        public static float GetNpcStatusByLevelAsFloat(NpcAnimalType type, StatusType statusType, int level)
        {
            return GetStatusByLevelAsFloat(GetNpcStatus(type), statusType, level);
        }

        /// <summary>
        /// Total experience needed to reach targetLevel. Level 2 costs totalExpForLevelUp, and each
        /// later level adds totalExpForLevelUp × totalExpFactor, so level 4 is base + base × factor
        /// × 2.
        /// </summary>
        public static int GetTotalExpByLevel(int targetLevel)
        {
            if (targetLevel < 2)
                return 0;

            return (int)(Constants.totalExpForLevelUp + Constants.totalExpForLevelUp * Constants.totalExpFactor * (targetLevel - 2));
        }
    }
}
