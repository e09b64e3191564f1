/*
 * Base class for the host-driven tests: each test instance captures console output and then starts
 * a fresh game process. The stubs print the game's messages, voices and sounds to that output.
 * Tests run one at a time because the console and the host's state are static and shared.
 */
using System;
using System.IO;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.GauntletUI;
using TaleWorlds.MountAndBlade;
using TaleWorlds.ObjectSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BattleBandage.Tests
{
    /// <summary>Starts the game process through the host, as the game would, and keeps what the game shows.</summary>
    public abstract class HostTest : IDisposable
    {
        /// <summary>
        /// Kept so that Dispose can restore the real console after the test.
        /// </summary>
        private readonly TextWriter _console = Console.Out;
        private readonly StringWriter _shown = new StringWriter();

        protected HostTest()
        {
            Console.SetOut(_shown);
            GameHost.StartProcess();
        }

        public void Dispose() => Console.SetOut(_console);

        /// <summary>What the game shows while act runs.</summary>
        protected string Shown(Action act)
        {
            // Only the text written while act runs is returned, taken from the buffer's length
            // just before it ran.
            int start = _shown.GetStringBuilder().Length;
            act();
            return _shown.ToString().Substring(start);
        }

        protected static readonly string[] Perks =
            { "Bandage", "BandageEnhance", "BandageAmount", "BandageGroup", "BandagePowerfulPrek", "BandageQuickPrek", "BandageMountPrek" };

        protected static Agent Player => Mission.Current.MainAgent;

        protected static BattleCureLogic Cure => Mission.Current.GetMissionBehaviour<BattleCureLogic>();

        /// <summary>The bandage count view.</summary>
        protected static Widget CountView => Cure.BandageInfoLayer.Movies[0].RootWidgets[0];

        /// <summary>
        /// The count text is the first child of the count view's root widget.
        /// </summary>
        protected static string CountText => ((TextWidget)CountView.Children[0]).Text;

        protected static MissionBandageBarWidget Bar => (MissionBandageBarWidget)Cure.BandageLayer.Movies[0].RootWidgets[0];

        protected static void TakePerks(string perks)
        {
            // Ids are split on spaces with empty parts dropped, so an empty string takes no perk.
            foreach (string perk in perks.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                Hero.MainHero.HeroDeveloper.AddPerk(MBObjectManager.Instance.GetObject<PerkObject>(perk));
        }

        /// <summary>A new campaign whose main hero takes the perks (ids between spaces), then a field battle.</summary>
        protected static void Battle(string perks)
        {
            GameHost.StartCampaign(true);
            TakePerks(perks);
            GameHost.OpenMission("battle");
        }

        /// <summary>
        /// The blow carries only damage and no attacker.
        /// </summary>
        protected static void Hit(Agent agent, int damage) => agent.RegisterBlow(new Blow { InflictedDamage = damage });
    }
}
