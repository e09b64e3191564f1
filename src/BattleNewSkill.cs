/*
 * Creates the mod's seven medicine perks and registers them with the game's object manager, then
 * initializes each with a name, description, skill threshold, role and bonus. BattleCureLogic
 * reads perk ownership and bonus values through the static fields, so this object must be
 * constructed before a mission uses them.
 */
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace BattleBandage
{
    public class BattleNewSkill
    {
        //战场绷带特技
        public static PerkObject BandagePerk;
        public static PerkObject BandageEnhancePerk;
        public static PerkObject BandageAmountPerk;
        public static PerkObject BandageGroupPerk;

        public static PerkObject BandagePowerfulPerk;

        public static PerkObject BandageQuickPerk;

        public static PerkObject BandageMountPerk;


        /// <summary>
        /// Every perk created through CreatePerk is also recorded here.
        /// </summary>
        public List<PerkObject> perkObjects = new List<PerkObject>();

        private Game _game;

        public BattleNewSkill(Game game)
        {
            LPLog.Instance.LogInfo("添加新的技能特效");
            _game = game;
            BandagePerk = CreatePerk("Bandage");
            BandageEnhancePerk = CreatePerk("BandageEnhance");
            BandageAmountPerk = CreatePerk("BandageAmount");
            BandageGroupPerk = CreatePerk("BandageGroup");

            BandagePowerfulPerk = CreatePerk("BandagePowerfulPrek");

            BandageQuickPerk = CreatePerk("BandageQuickPrek");

            BandageMountPerk = CreatePerk("BandageMountPrek");

            // Every perk must exist before InitPerks, because the amount and enhance perks pass
            // each other as an argument.
            InitPerks();
        }

        private void InitPerks()
        {
            //技能类型：医疗
            BandagePerk.Initialize("{=bandage1}Use Bandage", "{=bandage2}战场上能够使用绷带治疗自己,第一次回血效果是50%,此后每次治疗效果减半,并且在绷带数量大于等于2的情况下,在受到致命伤害时可以抵消此次伤害并保留一定量的生命值", DefaultSkills.Medicine, 5, null, SkillEffect.PerkRole.Personal, 10f, SkillEffect.PerkRole.None, 0f);

            BandageMountPerk.Initialize("{=bandage-ss}生死与共", "{=bandage-ss2}如果在马上使用也能够会恢复坐骑的生命值",
        DefaultSkills.Medicine, 37, null, SkillEffect.PerkRole.Personal, 0, SkillEffect.PerkRole.None, 0f);

            // The primary bonus of 2 is added to MaxBandageCount.
            BandageAmountPerk.Initialize("{=bandage-kc}扩充容量", "{=bandage-kc2}可以携带更多的绷带，数量为5个,但是治疗效果会被固定在15%",
                DefaultSkills.Medicine, 62, BandageEnhancePerk, SkillEffect.PerkRole.Personal, 2, SkillEffect.PerkRole.None, 0f);


            // The bonus of 30 becomes +0.3 on FirstDose.
            BandageEnhancePerk.Initialize("{=bodysuit}医术精湛", "{=bodysuit2}增强绷带的回血效果，第一次回血上限增加30%",
                DefaultSkills.Medicine, 62, BandageAmountPerk, SkillEffect.PerkRole.Personal, 30, SkillEffect.PerkRole.None, 0f, SkillEffect.EffectIncrementType.AddFactor);

            // BattleCureLogic halves the hold time itself and does not read this bonus of 50.
            BandageQuickPerk.Initialize("{=bandage-qu}运用自如", "{=bandage-qu2}使用绷带的速度加快50%",
    DefaultSkills.Medicine, 162, null, SkillEffect.PerkRole.Personal, 50, SkillEffect.PerkRole.None, 0f, SkillEffect.EffectIncrementType.AddFactor);

            // The bonus of 15 is used as the group healing radius.
            BandageGroupPerk.Initialize("{=bandage-group}群体治疗", "{=bandage-group2}使用绷带可以连带恢复周围友军的生命值,但是恢复效果减半,恢复范围周围15米",
    DefaultSkills.Medicine, 187, null, SkillEffect.PerkRole.PartyMember, 15, SkillEffect.PerkRole.None, 0f, SkillEffect.EffectIncrementType.AddFactor);

            BandagePowerfulPerk.Initialize("{=bandage-pow}强力药剂", "{=bandage-pow2}使用绷带持续恢复生命值时被不会再被打断，但是在准备使用时仍会被打断",
DefaultSkills.Medicine, 212, null, SkillEffect.PerkRole.PartyMember, 0, SkillEffect.PerkRole.None, 0f, SkillEffect.EffectIncrementType.AddFactor);
        }

        private PerkObject CreatePerk(string stringId)
        {
            PerkObject perkObject = new PerkObject(stringId);
            perkObjects.Add(perkObject);
            // The static fields keep whatever RegisterPresumedObject returns, while perkObjects
            // keeps the instance constructed here.
            return _game.ObjectManager.RegisterPresumedObject(perkObject);
        }

        private void CreateSupply()
        {
            SkillObject skill = Game.Current.ObjectManager.RegisterPresumedObject(new SkillObject("OneHanded"));
        }

        private CharacterObject GetPlayerCharacter()
        {
            // Falls back to looking up "main_hero_for_perf" when there is no player character.
            return CharacterObject.PlayerCharacter ?? Game.Current.ObjectManager.GetObject<CharacterObject>("main_hero_for_perf");
        }
    }
}
