/*
 * Drives the bandage add-on through new campaigns and field battles on the host's clock. Each test
 * checks what the add-on prints, the agents' health and the widgets of its bandage layers. A test
 * takes perks through HostTest.Battle, deals damage with Hit and holds H through UseBandage or
 * GameHost.Hold. It then waits in 0.1 s ticks so that healing and the progress bar advance.
 * Expected health values follow from the damage dealt and from the dose that each set of perks
 * gives.
 */
using System;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Engine.Screens;
using TaleWorlds.InputSystem;
using TaleWorlds.MountAndBlade;
using Xunit;

namespace BattleBandage.Tests
{
    public class BattleTests : HostTest
    {
        /// <summary>Holds H until the bar is full, and lets it go.</summary>
        private static void UseBandage() => GameHost.Hold(InputKey.H, 3.1f);

        /// <summary>
        /// Only a field battle with at least one perk is expected to add the three bandage
        /// behaviours. Arena and tournament refuse with a message, an empty perk list asks the
        /// player to learn the skill, and a town visit shows nothing.
        /// </summary>
        [Theory]
        [InlineData("battle", "Bandage", "装载 3 绷带")]
        [InlineData("battle", "", "请学习技能解锁战场绷带MOD！")]
        [InlineData("arena", "Bandage", "竞技练习无法使用绷带")]
        [InlineData("tournament", "Bandage", "竞技大赛无法使用绷带！")]
        [InlineData("town", "", "")]
        public void MissionStartDecidesWhetherBandagesRun(string kind, string perks, string shown)
        {
            GameHost.StartCampaign(true);
            TakePerks(perks);
            Assert.Equal(shown, Shown(() => GameHost.OpenMission(kind)).Trim());
            bool runs = kind == "battle" && perks != "";
            Assert.Equal(runs ? 3 : 0, Mission.Current.MissionBehaviours.Count(b => b is DelayLogic || b is BattleCureLogic || b is CallHorse));
        }

        /// <summary>
        /// BandageAmount raises the load from 3 to 5 and BandageQuickPrek halves the fill time; the
        /// other cases expect the defaults.
        /// </summary>
        [Theory]
        [InlineData("Bandage", "3", 3f)]
        [InlineData("Bandage BandageAmount", "5", 3f)]
        [InlineData("Bandage BandageQuickPrek", "3", 1.5f)]
        public void BandagesAreLoadedAtBattleStart(string perks, string count, float fillTime)
        {
            Assert.Equal("装载 " + count + " 绷带", Shown(() => Battle(perks)).Trim());
            Assert.Equal(count, CountText);
            // The progress layer is expected on the mission screen that OpenMission pushed, which
            // is the top screen.
            Assert.Contains(Cure.BandageLayer, ScreenManager.TopScreen.Layers);
            Assert.Equal("BandageProgress", Cure.BandageLayer.Movies.Single().MovieName);
            // MaxValueFloat is the fill time in seconds: 3 by default or 1.5 with
            // BandageQuickPrek. UseBandage holds H for 3.1 s (31 ticks, then one release tick), so
            // either time fills.
            Assert.Equal(fillTime, Bar.MaxValueFloat);
        }

        [Fact]
        public void HoldingHUsesABandageAndReleasingEarlyCancels()
        {
            Battle("Bandage");
            // Health falls from 100 to 40, so the bandage is not refused at full health.
            Hit(Player, 60);
            // Hold releases H after 1 s of a 3 s fill, so the bar is expected to reset and no
            // bandage to be spent.
            GameHost.Hold(InputKey.H, 1f);
            Assert.Equal(("3", false, 0f), (CountText, Bar.IsVisible, Bar.ValueFloat));
            // Wait adds no release tick, so the bar still shows about 1 s of progress when it is
            // checked.
            GameHost.Wait(1f, InputKey.H);
            Assert.Equal((true, 1f), (Bar.IsVisible, (float)Math.Round(Bar.ValueFloat, 1)));
            string shown = Shown(() => UseBandage());
            Assert.Contains("sound event:/mission/tutorial/vo/riding/pick_mounted_bow", shown);
            // The message states a dose of 50, the first bandage's amount without other perks.
            Assert.Contains("已使用绷带回血中.总共可以恢复 50", shown);
            float xp = Hero.MainHero.GetSkillXp(DefaultSkills.Medicine);
            Assert.True(xp > 0f);
            Assert.Contains("增加医疗经验: " + xp, shown);
            Assert.Equal("2", CountText);
        }

        [Fact]
        public void BandagesAreRefusedAtFullHealthDuringACureAndWhenNoneAreLeft()
        {
            Battle("Bandage");
            // At the full 100 health the bandage is refused and the count stays at 3.
            Assert.Contains("当前生命值已满!", Shown(() => UseBandage()));
            Assert.Equal("3", CountText);
            Hit(Player, 60);
            UseBandage();
            // A second bandage is refused while the first cure is still running.
            Assert.Contains("上个治疗效果还未结束!", Shown(() => Cure.CanUseBandage()));
            // This lethal hit is expected to spend the two remaining bandages, as
            // ALethalHitIsSavedByTwoBandages shows, so the next check reports none left.
            Hit(Player, 150);
            Assert.Contains("绷带已用完!", Shown(() => Cure.CanUseBandage()));
        }

        [Fact]
        public void ThePlayerHealsOnceASecondForTenSeconds()
        {
            Battle("Bandage");
            // Health 40 plus a dose of 50 gives 90. The later checks expect steps of 5 after 5 s,
            // 90 after 11 s and no healing beyond that.
            Hit(Player, 60);
            UseBandage();
            GameHost.Wait(5f);
            Assert.InRange(Player.Health, 55f, 75f);
            Assert.Equal(0f, Player.Health % 5f);
            GameHost.Wait(6f);
            Assert.Equal(90f, Player.Health);
            GameHost.Wait(5f);
            Assert.Equal(90f, Player.Health);
        }

        [Theory]
        [InlineData("Bandage", 50f, 25f)]
        [InlineData("Bandage BandageEnhance", 80f, 40f)]
        [InlineData("Bandage BandageAmount", 15f, 15f)]
        public void TheDoseHalvesWithEachBandageUnlessAmountFixesIt(string perks, float first, float second)
        {
            Battle(perks);
            foreach (float dose in new[] { first, second })
            {
                // Each round leaves 10 health, so after 12 s the health should be 10 plus that
                // bandage's dose. That is 50 then 25 by default, 80 then 40 with BandageEnhance,
                // and 15 twice with BandageAmount.
                Hit(Player, (int)(Player.Health - 10f));
                UseBandage();
                GameHost.Wait(12f);
                Assert.Equal(10f + dose, Player.Health, 3);
            }
        }

        [Fact]
        public void AGroupCureHealsAlliesWithin15MetresAtHalfRate()
        {
            Battle("Bandage BandageGroup");
            // The allies stand 10 m and 20 m from the player at the origin, so only the first is
            // inside 15 m.
            Agent[] agents = { Player, GameHost.SpawnAlly(10f, 0f), GameHost.SpawnAlly(20f, 0f) };
            foreach (Agent agent in agents)
                Hit(agent, 60);
            Assert.Contains("治疗周围友军 1 个", Shown(() => UseBandage()));
            GameHost.Wait(12f);
            // Everyone starts at 40. The player and the near ally each gain 25, half of the 50
            // dose, while the ally at 20 m stays at 40.
            Assert.Equal(new[] { 65f, 65f, 40f }, agents.Select(a => a.Health));
        }

        [Fact]
        public void TheMountOfTheHealedHealsToo()
        {
            Battle("Bandage BandageMountPrek");
            Agent horse = GameHost.SpawnHorse(0f, 0f);
            GameHost.Ride(Player, horse);
            Hit(Player, 60);
            Hit(horse, 60);
            UseBandage();
            GameHost.Wait(12f);
            // The player goes from 40 to 90, and the horse, with a limit of 200, from 140 to 190:
            // the same 50 for both.
            Assert.Equal((90f, 190f), (Player.Health, horse.Health));
        }

        [Fact]
        public void AHitInterruptsTheProgressAndTheHealing()
        {
            Battle("Bandage");
            Hit(Player, 30);
            // Health is 70 here, and H stays down after this wait, so the next hit lands while the
            // bar is filling.
            GameHost.Wait(1f, InputKey.H);
            Assert.Contains("治疗被打断!", Shown(() => Hit(Player, 10)));
            Assert.Equal((false, 0f), (Bar.IsVisible, Bar.ValueFloat));
            // One tick with no keys releases H before the next use.
            GameHost.Tick(GameHost.TickLength);
            UseBandage();
            GameHost.Wait(2.5f);
            Assert.Contains("恢复被打断!", Shown(() => Hit(Player, 10)));
            GameHost.Wait(10f);
            // Health is expected to stay at 60 through ten more seconds, so the cure does not go
            // on after the hit, yet the count shows the bandage was spent.
            Assert.Equal(60f, Player.Health);
            Assert.Equal("2", CountText);
        }

        [Fact]
        public void WithBandagePowerfulPrekAHitDoesNotStopTheHealing()
        {
            Battle("Bandage BandagePowerfulPrek");
            Hit(Player, 60);
            UseBandage();
            GameHost.Wait(2.5f);
            Assert.DoesNotContain("恢复被打断!", Shown(() => Hit(Player, 10)));
            GameHost.Wait(10f);
            // 40 plus the full dose of 50, minus the 10 from the hit, gives 80.
            Assert.Equal(80f, Player.Health);
        }

        [Fact]
        public void ALethalHitIsSavedByTwoBandages()
        {
            Battle("Bandage");
            // A hit of 150 against 100 health would kill; instead two of the three bandages are
            // spent, leaving 12.5 health and a count of 1.
            string shown = Shown(() => Hit(Player, 150));
            Assert.Contains("遭受必死伤害->150点", shown);
            Assert.Contains("消耗绷带抵消必死伤害!", shown);
            Assert.Equal((true, 12.5f, "1"), (Player.IsActive(), Player.Health, CountText));
        }

        [Fact]
        public void WithOneBandageALethalHitKillsAndHidesTheCount()
        {
            Battle("Bandage");
            Hit(Player, 150);
            Assert.True(CountView.IsVisible);
            Hit(Player, 150);
            // With one bandage left, the second lethal hit kills; the count view is hidden but its
            // text still reads 1.
            Assert.Equal((false, false, "1"), (Player.IsActive(), CountView.IsVisible, CountText));
        }

        [Fact]
        public void TheProgressBarFadesInAndOut()
        {
            Battle("Bandage");
            Hit(Player, 60);
            // A tick without H leaves the bar fully transparent.
            GameHost.Tick(GameHost.TickLength);
            Assert.Equal(0f, Bar.Brush.GlobalAlphaFactor);
            GameHost.Wait(1f, InputKey.H);
            float alpha = Bar.Brush.GlobalAlphaFactor;
            Assert.InRange(alpha, 0.5f, 1f);
            Assert.Equal(alpha, Bar.Children.Single().Brush.GlobalAlphaFactor);
            // Once H is released, the alpha is expected to fall to at most half its held value
            // within a second.
            GameHost.Wait(1f);
            Assert.InRange(Bar.Brush.GlobalAlphaFactor, 0f, alpha / 2f);
        }
    }
}
