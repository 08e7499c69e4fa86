/*
 * Tracks one challenge run's progress: non-boss kills overall and per challenge entry, treasure
 * picked up, a few flags, and skill use counts. Add_KnockDown_EnemyCount matches the battle's
 * current target against the challenge master entries to decide which per-entry counters to raise.
 * Kills and treasure pickups can also open skill panels when the party has the matching passive
 * skill. Init clears everything in place, and CopyChallengeData takes over another instance's
 * values.
 */
using System;

namespace Challenge
{
    public sealed class ChallengeData
    {
        public int KnockDownTotalCount = 0;

        /// <summary>
        /// Slot i counts kills for challenge master entry i in Add_KnockDown_EnemyCount.
        /// </summary>
        public int[] KnockDownCount = new int[3];

        public int GetTreasureCount = 0;

        public bool Continue = false;

        public bool Damage = false;

        public bool Skill = false;

        public bool Attack = false;

        public int[] ActiveSkillUseCount = new int[6];

        public ChallengeData()
        {
        }

        /// <summary>
        /// The arrays are zeroed in place rather than replaced, so any instance sharing them
        /// through CopyChallengeData is reset as well.
        /// </summary>
        public void Init()
        {
            KnockDownCount[0] = 0;
            KnockDownCount[1] = 0;
            KnockDownCount[2] = 0;
            KnockDownTotalCount = 0;
            GetTreasureCount = 0;
            Continue = false;
            Damage = false;
            Skill = false;
            Attack = false;

            for (int i = 0; i < ActiveSkillUseCount.Length; i++)
            {
                ActiveSkillUseCount[i] = 0;
            }
        }

        /// <summary>
        /// A null argument leaves this instance unchanged. The two arrays are taken by reference,
        /// so later increments on either instance show up in both.
        /// </summary>
        public void CopyChallengeData(ChallengeData data)
        {
            if (data == null)
            {
                return;
            }

            KnockDownCount = data.KnockDownCount;
            KnockDownTotalCount = data.KnockDownTotalCount;
            GetTreasureCount = data.GetTreasureCount;
            Continue = data.Continue;
            Damage = data.Damage;
            Skill = data.Skill;
            Attack = data.Attack;
            ActiveSkillUseCount = data.ActiveSkillUseCount;
        }

        public void Add_KnockDown_EnemyCount()
        {
            // Boss kills count toward nothing and open no skill panels.
            if ((int)Singleton<BattleManager>.Instance.targetEnemy.Type == (int)RoomEventParameter.ENEMY_TYPE.BOSS)
            {
                return;
            }

            // Null entries are skipped. Every entry whose param_0 equals the target's EnemyID gets
            // a kill, so if entries 0 and 2 both match, both slots rise by one.
            for (int i = 0; i < Singleton<BattleManager>.Instance.m_BattleChallengeData.m_ChallengeMaster.Length; i++)
            {
                if (Singleton<BattleManager>.Instance.m_BattleChallengeData.m_ChallengeMaster[i] == null ||
                    Singleton<BattleManager>.Instance.m_BattleChallengeData.m_ChallengeMaster[i].param_0 != Singleton<BattleManager>.Instance.targetEnemy.EnemyID)
                {
                    continue;
                }

                KnockDownCount[i]++;
            }

            // Every non-boss kill raises the total once, whether or not any entry matched.
            KnockDownTotalCount++;

            // Each owned skill opens its own panel, so several panels may open for one kill.
            if (PassiveSkillManager.FindPartySkill(PassiveSkillManager.PassiveSkillType.SERIAL_KILLER))
            {
                Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SERIAL_KILLER_UI);
            }

            if (PassiveSkillManager.FindPartySkill(PassiveSkillManager.PassiveSkillType.SERIAL_LIFE_UP))
            {
                Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SERIAL_LIFE);
            }

            if (PassiveSkillManager.FindPartySkill(PassiveSkillManager.PassiveSkillType.SERIAL_HEAL_UP))
            {
                Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SERIAL_HEAL_UI);
            }
        }

        /// <summary>
        /// addNum is added as given, and the panel opens on each call while the skill is held, even
        /// when addNum is 0.
        /// </summary>
        public void Add_TreasureCount(int addNum)
        {
            GetTreasureCount += addNum;

            if (PassiveSkillManager.FindPartySkill(PassiveSkillManager.PassiveSkillType.GET_TREASURE_ENHANCE))
            {
                Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SERIAL_KILLER_UI);
            }
        }
    }
}
