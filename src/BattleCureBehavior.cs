/*
 * Campaign behavior that decides at each mission start whether the bandage features run. They run
 * only when the main hero has the BandagePerk perk and the mission is a combat mission outside
 * arena practice and tournaments. In that case it attaches the timer, cure and horse mission
 * logics. It also offers shared helpers for on-screen messages.
 */
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
namespace BattleBandage
{
    public class BattleCureBehavior : CampaignBehaviorBase
    {
        public List<PerkObject> perkObjects;
        public override void RegisterEvents()
        {
            CampaignEvents.OnMissionStartedEvent.AddNonSerializedListener(this, this.StartBattle);
            CampaignEvents.PerkOpenedEvent.AddNonSerializedListener(this, OpenedPerk);
        }

        public void OpenedPerk(Hero hero, PerkObject perk)
        {
        }

        /// <summary>
        /// The checks run in a fixed order. Arena practice and then tournaments are reported only
        /// when the perk is learned. Next, non-combat missions leave silently. Finally, a combat
        /// mission without the perk shows the prompt to learn it.
        /// </summary>
        public void StartBattle(IMission m)
        {
            LPLog.Instance.LogInfo("启动战场检测");
            // The mission passed by the event is cast directly to Mission.
            Mission mission = (Mission)m;
            bool isOpenBattleCure = Hero.MainHero.GetPerkValue(BattleNewSkill.BandagePerk);

            var practice = mission.GetMissionBehaviour<SandBox.ArenaPracticeFightMissionController>();
            if (isOpenBattleCure && practice != null)
            {
                BattleCureBehavior.DisplayMessage(new TextObject("{=bandage-check1}竞技练习无法使用绷带"));
                return;
            }
            var tournament = mission.GetMissionBehaviour<SandBox.TournamentFightMissionController>();
            if (isOpenBattleCure && tournament != null)
            {
                BattleCureBehavior.DisplayMessage(new TextObject("{=bandage-check2}竞技大赛无法使用绷带！"));
                return;
            }

            if (mission.CombatType!=Mission.MissionCombatType.Combat)
                return;

            if (!isOpenBattleCure)
            {
                BattleCureBehavior.DisplayMessage(new TextObject("{=bandage-check3}请学习技能解锁战场绷带MOD！"));
                return;
            }

            LPLog.Instance.LogInfo("加载战场");
            // The three logics are attached to Mission.Current, and nothing is added when that
            // mission has no scene.
            if (Mission.Current.Scene != null)
            {
                Mission.Current.AddMissionBehaviour(new DelayLogic());
                Mission.Current.AddMissionBehaviour(new BattleCureLogic());
                Mission.Current.AddMissionBehaviour(new CallHorse());
            }

        }



        public override void SyncData(IDataStore dataStore)
        {
        }
        /// <summary>
        /// The string overloads wrap the text in a TextObject first. A localization marker such as
        /// {=id} at its start is therefore handled the same way as in the TextObject overloads.
        /// </summary>
        public static void DisplayMessage(string msg)
        {

            InformationManager.DisplayMessage(new InformationMessage(new TextObject(msg).ToString()));
        }
        public static void DisplayMessage(string msg, Color color)
        {
            InformationManager.DisplayMessage(new InformationMessage(new TextObject(msg).ToString(), color));
        }

        public static void DisplayMessage(TextObject msg)
        {

            InformationManager.DisplayMessage(new InformationMessage(msg.ToString()));
        }
        public static void DisplayMessage(TextObject msg, Color color)
        {
            InformationManager.DisplayMessage(new InformationMessage(msg.ToString(), color));
        }
    }


}
