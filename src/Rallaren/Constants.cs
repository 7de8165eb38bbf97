/*
 * Balance data lives here in two forms. Constants holds single tuning values as public static
 * fields. Storage builds per-animal tables of Status, Attack and NpcFlockInfo records on the first
 * call to Storage.Get and returns that same instance on every later call. The tables are plain
 * arrays indexed by casting an animal enum to int, so each record's slot is fixed by the enum's
 * numeric value. ScoreInfo and AnimalKillInfo are small mutable holders for tallies.
 */
using System.Collections.Generic;
using UnityEngine;

/* 
 * RALLAREN sheet를 여기서 관리.
 * RALLAREN sheet는 게임 개발 시에 밸런스 조절을 위해 사용하는 시트.
 */
namespace Rallaren
{
    // RALLAREN checksheet status and attack
    public class Status
    {
        /// <summary>
        /// Base values for one animal type as Storage fills them; the player animals leave both
        /// agent speeds at 0, and only the NPC entries set them.
        /// </summary>
        public int hp;
        public int attackPower;
        public float stamina;
        public float bodyScale;
        public float npcAgentWalkSpeed;
        public float npcAgentRunSpeed;
        public float bodyScaleFactor;
    }

    public class Attack
    {
        public int numOfComboAttack;
        public bool enableRunAttack;
        /// <summary>
        /// One damage multiplier per combo hit, in hit order; for the tiger and the wolf the first
        /// hit is weighted 0.8 and the second 1.0.
        /// </summary>
        public float[] comboAttackDamageRates;
        /// <summary>
        /// The bear sets this to 0 and also sets enableRunAttack to false.
        /// </summary>
        public float runAttackDamageRate;
    }

    public class NpcFlockInfo
    {
        public NpcAnimalType animalType;
        /// <summary>
        /// Copied from Storage's per-type range table, e.g. (1, 10) for the NPC type whose enum
        /// value is 0.
        /// </summary>
        public Vector2Int levelRange;
        /// <summary>
        /// Storage gives every flock the same cap of 5 and a radius of 25.
        /// </summary>
        public int maxNpcCount;
        public float areaRadius;
    }
    
    public class ScoreInfo
    {
        public int level;
        public int survival;
        public int npcKill;
        public int playerKill;

        /// <summary>
        /// Resets all four tallies to zero so the same instance can be reused for a new count.
        /// </summary>
        public void Clear()
        {
            level = 0;
            survival = 0;
            npcKill = 0;
            playerKill = 0;
        }

        /// <summary>
        /// Plain sum of the tallies as stored, with no Constants score factor applied here; level
        /// 12, survival 3, npcKill 4 and playerKill 1 give 20.
        /// </summary>
        public int GetTotal()
        {
            return level + survival + npcKill + playerKill;
        }
    }

    public class AnimalKillInfo
    {
        /// <summary>
        /// players has three counters. npcs has one counter per NpcAnimalType value below MaxValue,
        /// which is 5, because Storage's level-range array initializer only compiles at that size.
        /// </summary>
        public int[] players = new int[3];
        public int[] npcs = new int[(int)NpcAnimalType.MaxValue];
    }

    // RALLAREN checksheet (FEtc)
    public class Constants
    {
        // Status and attack.
        public static float hpFactor = 0.2f;
        /// <summary>
        /// Every field in this class is static and not readonly, so a value changed at runtime is
        /// seen by all code that reads it afterwards.
        /// </summary>
        public static float attackPowerFactor = 0.3f;
        public static float staminaFactor = 0.02f;

        // Exp.
        public static int totalExpForLevelUp = 100;
        public static float totalExpFactor = 1f;
        public static int meatBasicExp = 100;

        // Meat.
        public static int meatBasicDropCount = 1;
        public static float meatDropIncreaseFactor = 1f;
        public static int meatEatAmountFactor = 2;
        public static float meatScaleFactor = 0.04f;
        public static float meatDirectEatLevelRate = 0.1f;

        // Magic npc.
        public static float magicNpcBounsMeatDropRate = 3f;
        public static int magicNpcHpIncreaseLevel = 5;
        public static int magicNpcAttackPowerIncreaseLevel = 5;
        /// <summary>
        /// As a fraction, 0.05 is a 5 percent chance.
        /// </summary>
        public static float magicNpcSpawnProbability = 0.05f;

        // Attack.
        public static float attackNpcBounsMeatDropRate = 2f;

        // Player.
        public static int maxPlayerLevel = 100;
        public static float playerBounsMeatDropRate = 3f;
        public static int attackablePlayerLevelGap = 10;

        // Golden rabbit.
        public static long goldenRabbitGenTerm = 6000000000;
        /// <summary>
        /// Minimum and maximum are both 100, so this range admits a single level.
        /// </summary>
        public static Vector2Int goldenRabbitLevelRange = new Vector2Int(100, 100);
        public static Vector2Int goldenRabbitCountRange = new Vector2Int(1, 3);
        public static long goldenRabbitLifeTime = 1800000000;
        public static int goldenRabbitSkinIndex = 6;

        // Skill.
        public static float attackLinkDuration = 3f;

        public static float madnessDuration = 10f;
        public static float madnessAddMoveSpeedRate = 0.1f;
        public static float madnessAddAttackSpeedRate = 0.15f;
        public static float madnessAddDamageRate = 0.2f;

        public static float gluttonyEatAddRate = 1f;

        public static float ambitionPlayerDamageReduceRate = 0.2f;
        public static float ambitionNpcDamageReduceRate = 0.5f;

        public static float fastAttackAddSpeedRate = 0.2f;

        public static float bloodsuckingRate = 0.3f;

        public static float violentHpRate = 0.05f;
        public static float escapeAddMoveSpeedRate = 0.3f;

        public static int penetrationCount = 2;

        /// <summary>
        /// Holds 400, the square of 20, so it must be compared with a squared distance and not a
        /// plain one.
        /// </summary>
        public static float suicideBombSqrRadius = 400f;
        public static float suicideBombDamageMaxHpRate = 0.5f;

        // Player movement.
        public static float fallHeight = 3f;
        public static float fallBasicSpeed = 3f;
        public static float fallAddSpeedPerLevel = 0.3f;

        /// <summary>
        /// With these two rates, stamina drops twice as fast as it refills.
        /// </summary>
        public static float staminaDecreaseSpeed = 10f;
        public static float staminaIncreaseSpeed = 5f;
        public static float staminaAddMoveSpeed = 0.5f;
        public static long staminaRecoveryDelay = 30000000;
        public static long staminaSyncTerm = 10000000;

        // Player attack.
        public static int runAttackActionId = 10;
        public static float runAttackCondition = 0.8f;
        public static float comboInputLimitTime = 2f;

        public static float playerShortAttackTime = 0.2f;
        public static float playerLongAttackTime = 0.3f;

        public static float actionGaugeIncreaseSpeed = 200f;

        // Common.
        public static float gravity = -9.81f;

        // Meat.
        public static float meatDropTerm = 0.3f;

        // Item.
        public static float itemLifeTime = 60f;

        // Flock.
        public static int maxPlayerFlockMemberCount = 5;
        /// <summary>
        /// The array length is the constant FlockMemberColorIndex.MaxValue, and it must equal the
        /// five initializers, so adding an enum member without adding a color here fails to
        /// compile.
        /// </summary>
        public static Color[] flockMemberColors = new Color[(int)FlockMemberColorIndex.MaxValue]
        {
            Color.magenta,
            Color.yellow,
            Color.green,
            Color.cyan,
            Color.gray,
        };
        public static float exitGameDelay = 3f;

        // Npc.
        public static float npcRegenTerm = 1f;
        public static float npcDestroyDelay = 3f;
        public static float npcFlockAreaReturnWaitTime = 5f;
        /// <summary>
        /// Holds 0.49, the square of 0.7, so it is a squared distance and must be compared with
        /// one.
        /// </summary>
        public static float npcAttackableSqrDistance = 0.7f * 0.7f;
        public static float npcAttackTriggerLifeTime = 0.3f;
        public static float npcAttackTerm = 1.5f;
        public static long npcDefenceActionLimitTime = 50000000;
        public static long npcReturnActionLimitTime = 200000000;

        // Ping.
        public static float pingDuration = 5f;

        // Network.
        public static float latencyCheckTerm = 10f;

        // Dead.
        public static int deadAnimationCount = 2;
        public static float meatPopupWaitingTime = 1f;

        // Ui.
        public static float viewScaleUpRatePerLevel = 0.01f;
        public static int playerAnimalAdultLevel = 30;
        public static float hudRootScale = 1.5f;

        // Default sound circle radius
        public static float defaultSoundCircleRadius = 30f;



        // Score factor. 
        public static int scoreLevelFactor = 1;
        public static int scoreSurvivalFactor = 0;
        public static int scoreNpcKillFactor = 3;
        public static int scorePlayerKillFactor = 5;

        public static long survivalScoreUpdateTerm = 600000000; // 60초

        // Network sync.
        public static long disconnectionTermAfterDead = 6000000000;
        public static long diveTimeoutTerm = 18000000000;
        public static float networkCheckTerm = 1f;
        public static long networkCheckTimeoutTerm = 200000000;
        public static float inputResetTerm = 3f;

        /// <summary>
        /// Holds 20.25, the square of 4.5, and is likewise a squared distance.
        /// </summary>
        public static float attackSqrDistanceLimit = 4.5f * 4.5f;

        // Store
        public static int skinUnlockPayPoint = 500;
        public static int skillUnlockPayPoint = 500;
    }

    public class Storage
    {
        /// <summary>
        /// The single shared instance, created lazily by Get.
        /// </summary>
        private static Storage instance = null;

        /// <summary>
        /// Indexed by (int)PlayerAnimalType, with three slots that the constructor fills for Tiger,
        /// Wolf and Bear.
        /// </summary>
        public Status[] statusPerPlayerAnimalType;
        public Attack[] attackPerPlayerAnimalType;

        /// <summary>
        /// Indexed by (int)NpcAnimalType, with one slot per value below MaxValue.
        /// </summary>
        public Status[] statusPerNpcAnimalType;

        /// <summary>
        /// The constructor builds nine defence flocks (three each of Rabbit, Deer and Fox) and six
        /// attack flocks (three each of Moose and Boar).
        /// </summary>
        public NpcFlockInfo[] defenceNpcFlockInfoList;
        public NpcFlockInfo[] attackNpcFlockInfoList;

        /// <summary>
        /// Builds every table once. Because the constructor is private, Get is the only way to
        /// reach the tables. Each cast enum index must stay inside its array, or the assignment
        /// throws; for example, a PlayerAnimalType value above 2 would throw.
        /// </summary>
        private Storage()
        {
            // 0 : 초급(Easy), 1 : 중급(Normal), 2 : 상급(Hard)
            const int eLevelIndex_Easy = 0;
            const int eLevelIndex_Normal = 1;
            const int eLevelIndex_Hard = 2;

            // bodyScale = 0.02 (모든 동물에 대해서 동일하게 올려주도록 함.)
            const float PlayerBodyScaleFactor = 0.02f;

            // 초급, 중급, 상급 체력 비율 (곱하기  array[1])
            int[] hpScale = { 80, 100, 110 };

            // 초급, 중급, 상급 공격력 비율 (곱하기  array[1])
            int[] attackPowerScale = { 21, 26, 30 };

            // 초급, 중급, 상급 스태미나 비율 (곱하기  array[1])
            int[] staminaScale = { 90, 100, 110 };

            // The scale arrays are indexed by the tier constants, so each animal mixes tiers. The
            // wolf takes hp 100 (Normal), attack 21 (Easy) and stamina 110 (Hard). The bear takes
            // 110, 30 and 90. The tiger takes 100, 26 and 100.
            statusPerPlayerAnimalType = new Status[3];
            statusPerPlayerAnimalType[(int)PlayerAnimalType.Tiger] = new Status()
            {
                hp = hpScale[eLevelIndex_Normal],
                attackPower = attackPowerScale[eLevelIndex_Normal],
                stamina = staminaScale[eLevelIndex_Normal],
                bodyScale = 1f,
                npcAgentWalkSpeed = 0f,
                npcAgentRunSpeed = 0f,
                bodyScaleFactor = PlayerBodyScaleFactor
            };
            statusPerPlayerAnimalType[(int)PlayerAnimalType.Wolf] = new Status()
            {
                hp = hpScale[eLevelIndex_Normal],
                attackPower = attackPowerScale[eLevelIndex_Easy],
                stamina = staminaScale[eLevelIndex_Hard],
                bodyScale = 1.3f,
                npcAgentWalkSpeed = 0f,
                npcAgentRunSpeed = 0f,
                bodyScaleFactor = PlayerBodyScaleFactor
            };
            statusPerPlayerAnimalType[(int)PlayerAnimalType.Bear] = new Status()
            {
                hp = hpScale[eLevelIndex_Hard],
                attackPower = attackPowerScale[eLevelIndex_Hard],
                stamina = staminaScale[eLevelIndex_Easy],
                bodyScale = 1f,
                npcAgentWalkSpeed = 0f,
                npcAgentRunSpeed = 0f,
                bodyScaleFactor = PlayerBodyScaleFactor
            };

            // Three slots, one per player animal, filled with the same enum casts as the status
            // table.
            attackPerPlayerAnimalType = new Attack[3];
            attackPerPlayerAnimalType[(int)PlayerAnimalType.Tiger] = new Attack()
            {
                numOfComboAttack = 2,
                enableRunAttack = true,
                comboAttackDamageRates = new float[2] { 0.8f, 1f },
                runAttackDamageRate = 0.6f
            };
            attackPerPlayerAnimalType[(int)PlayerAnimalType.Wolf] = new Attack()
            {
                numOfComboAttack = 2,
                enableRunAttack = true,
                comboAttackDamageRates = new float[2] { 0.8f, 1f },
                runAttackDamageRate = 0.6f
            };
            // The bear has three combos and no run attack, so comboAttackDamageRates must
            // have numOfComboAttack entries.
            attackPerPlayerAnimalType[(int)PlayerAnimalType.Bear] = new Attack()
            {
                numOfComboAttack = 3,
                enableRunAttack = false,
                comboAttackDamageRates = new float[3] { 0.7f, 1f, 1.3f },
                runAttackDamageRate = 0f
            };

            // CSV checksheet NPC AI (NpcInfo)
            // NPCAnimalType 순서대로 하드코딩. 
            // 가능하면 NPCAnimalType 열거형을 수정하지 않는 방향이 좋을 듯.

            // Level 에 따른 몸 크기 비율 : 고정값 : 0.04; 

            // Npc 동물 HP
            int[] npcAnimalHp = { 50, 100, 150 };

            // Npc 동물 공격력
            int[] npcAnimalAttackPower = { 11, 15 };

            // bodyScale = 0.04 (모든 동물에 대해서 동일하게 올려주도록 함.)
            const float NpcBodyScaleFactor = 0.04f;

            // Hp is picked from npcAnimalHp by tier: Rabbit and Deer get 50, Fox and Moose get
            // 100, and Boar gets 150. Only Moose (11) and Boar (15) get attack power; the other
            // three keep 0.
            statusPerNpcAnimalType = new Status[(int)NpcAnimalType.MaxValue];
            statusPerNpcAnimalType[(int)NpcAnimalType.Rabbit] = new Status()
            {
                hp = npcAnimalHp[eLevelIndex_Easy],
                attackPower = 0,
                stamina = 0,
                bodyScale = 1.5f,
                npcAgentWalkSpeed = 0.58f,
                npcAgentRunSpeed = 4f,
                bodyScaleFactor = NpcBodyScaleFactor
            };
            statusPerNpcAnimalType[(int)NpcAnimalType.Deer] = new Status()
            {
                hp = npcAnimalHp[eLevelIndex_Easy],
                attackPower = 0,
                stamina = 0,
                bodyScale = 0.6f,
                npcAgentWalkSpeed = 0.84f,
                npcAgentRunSpeed = 7f,
                bodyScaleFactor = NpcBodyScaleFactor
            };
            statusPerNpcAnimalType[(int)NpcAnimalType.Fox] = new Status()
            {
                hp = npcAnimalHp[eLevelIndex_Normal],
                attackPower = 0,
                stamina = 0,
                bodyScale = 1f,
                npcAgentWalkSpeed = 1.0416f,
                npcAgentRunSpeed = 5.5f,
                bodyScaleFactor = NpcBodyScaleFactor
            };
            statusPerNpcAnimalType[(int)NpcAnimalType.Moose] = new Status()
            {
                hp = npcAnimalHp[eLevelIndex_Normal],
                attackPower = npcAnimalAttackPower[eLevelIndex_Easy],
                stamina = 0,
                bodyScale = 0.7f,
                npcAgentWalkSpeed = 1f,
                npcAgentRunSpeed = 7f,
                bodyScaleFactor = NpcBodyScaleFactor
            };
            statusPerNpcAnimalType[(int)NpcAnimalType.Boar] = new Status()
            {
                hp = npcAnimalHp[eLevelIndex_Hard],
                attackPower = npcAnimalAttackPower[eLevelIndex_Normal],
                stamina = 0,
                bodyScale = 1.7f,
                npcAgentWalkSpeed = 0.765f,
                npcAgentRunSpeed = 5.5f,
                bodyScaleFactor = NpcBodyScaleFactor
            };

            // 몹 동물의 각 레벨
            Vector2Int[] npcAnimalLevelRanges = new Vector2Int[(int)NpcAnimalType.MaxValue]
            {
                new Vector2Int(1, 10),
                new Vector2Int(11, 20),
                new Vector2Int(21, 30),
                new Vector2Int(31, 40),
                new Vector2Int(51, 60),
            };

            // Each list entry becomes one flock. Listing a type three times therefore yields three
            // separate flocks of that type, kept in the order added here.
            List<NpcAnimalType> defenceNpc = new List<NpcAnimalType>();
            for (int i = 0; i < 3; i++)
            {
                defenceNpc.Add(NpcAnimalType.Rabbit);
            }
            for (int i = 0; i < 3; i++)
            {
                defenceNpc.Add(NpcAnimalType.Deer);
            }
            for (int i = 0; i < 3; i++)
            {
                defenceNpc.Add(NpcAnimalType.Fox);
            }
            List<NpcAnimalType> attackNpc = new List<NpcAnimalType>();
            for (int i = 0; i < 3; i++)
            {
                attackNpc.Add(NpcAnimalType.Moose);
            }
            for (int i = 0; i < 3; i++)
            {
                attackNpc.Add(NpcAnimalType.Boar);
            }
            // Each flock gets its own new NpcFlockInfo, so changing one flock's fields does not
            // touch the others.
            defenceNpcFlockInfoList = new NpcFlockInfo[defenceNpc.Count];
            for (int i = 0; i < defenceNpc.Count; i++)
            {
                NpcFlockInfo info = new NpcFlockInfo()
                {
                    animalType = defenceNpc[i],
                    maxNpcCount = 5,
                    areaRadius = 25
                };
                // The range is looked up by the animal's enum value, so npcAnimalLevelRanges must
                // stay in enum order; for example, the type with value 4 gets (51, 60). Vector2Int
                // is a struct, so each flock holds its own copy.
                info.levelRange = npcAnimalLevelRanges[(int)info.animalType];
                defenceNpcFlockInfoList[i] = info;
            }
            attackNpcFlockInfoList = new NpcFlockInfo[attackNpc.Count];
            for (int i = 0; i < attackNpc.Count; i++)
            {
                NpcFlockInfo info = new NpcFlockInfo()
                {
                    animalType = attackNpc[i],
                    maxNpcCount = 5,
                    areaRadius = 25
                };
                info.levelRange = npcAnimalLevelRanges[(int)info.animalType];
                attackNpcFlockInfoList[i] = info;
            }
        }

        /// <summary>
        /// Constructs the instance on the first call. Every later call returns the same object, so
        /// any change made to its arrays persists for the rest of the run.
        /// </summary>
        public static Storage Get()
        {
            if (instance == null)
            {
                instance = new Storage();
            }
            return instance;
        }
    }
}
