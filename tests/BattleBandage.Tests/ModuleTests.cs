/*
 * Tests that drive a hosted game through process start, campaign start, missions and game end,
 * then check what the module left behind: hook names in its log, sprites for perk icons, one
 * campaign behavior, perks with their Medicine requirements, and a screen's movie. Tests share
 * state only through GameHost and the game's static objects such as Campaign.Current and
 * UIResourceManager.
 */
using System.IO;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.Engine.Screens;
using TaleWorlds.GauntletUI;
using TaleWorlds.GauntletUI.Data;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using TaleWorlds.TwoDimension;
using Xunit;

namespace BattleBandage.Tests
{
    public class ModuleTests : HostTest
    {
        [Fact]
        public void EachHookOfAGameLandsInTheLog()
        {
            string log = BasePath.Name + "Modules/BattleBandage/BattleBandage.log";
            // Deleting the log first means only this run's lines are read.
            File.Delete(log);
            GameHost.StartProcess();
            GameHost.StartCampaign(true);
            GameHost.OpenMission("town");
            GameHost.EndGame();
            string[] hooks = { "OnSubModuleLoad", "OnBeforeInitialModuleScreenSetAsRoot", "OnGameStart", "BeginGameStart", "OnCampaignStart",
                "DoLoading", "OnNewGameCreated", "OnGameInitializationFinished", "OnMissionBehaviourInitialize", "OnGameEnd" };
            // Only the last space-separated word of each line is compared, and lines that aren't
            // hook names are dropped; order and count must still match exactly, so a hook logged
            // twice fails the test.
            Assert.Equal(hooks, File.ReadAllLines(log).Select(l => l.Split(' ').Last()).Where(hooks.Contains));
        }

        [Fact]
        public void PerkIconsBecomeSpritesOnTheFirstGameStartOnly()
        {
            GameHost.StartCampaign(true);
            // Starting a new game and then a loaded one checks that the second start adds no more
            // sprite names than one per perk.
            GameHost.StartCampaign(false);
            SpriteData sprites = UIResourceManager.SpriteData;
            Assert.Equal(Perks.Select(p => "SPPerks\\" + p).OrderBy(n => n), sprites.SpriteNames.Keys.OrderBy(n => n));
            SpriteCategory category = sprites.SpriteCategories["SPPerks\\Bandage"];
            // The single sprite sheet must be 64 pixels high.
            Assert.Equal(64, category.SheetSizes.Single().Y);
            Assert.IsType<EngineTexture>(category.SpriteSheets.Single().PlatformTexture);
        }

        [Fact]
        public void OnlyACampaignGetsTheBandageBehavior()
        {
            CampaignGameStarter starter = new CampaignGameStarter();
            GameHost.StartCampaign(true, starter);
            Assert.IsType<BattleCureBehavior>(starter.CampaignBehaviors.Single());
            // The message must be shown when a battle mission opens in this campaign.
            Assert.Contains("请学习技能解锁战场绷带MOD！", Shown(() => GameHost.OpenMission("battle")));
            // No assertion follows, so this passes as long as starting a custom battle throws
            // nothing.
            GameHost.StartCustomBattle();
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DoLoadingRegistersTheMedicinePerks(bool isNew)
        {
            GameHost.StartCampaign(isNew);
            Assert.Equal(Perks, Campaign.Current.PerkList.Select(p => p.StringId));
            // Index 2 is the third perk in the order checked above.
            PerkObject amount = Campaign.Current.PerkList[2];
            Assert.Equal(("扩充容量", DefaultSkills.Medicine, 62, 2f), (amount.Name.ToString(), amount.Skill, amount.RequiredSkillValue, amount.PrimaryBonus));
            // Exactly two heroes, in this order, must have Medicine values of 20 and 40.
            Assert.Equal(new[] { 20, 40 }, Hero.All.Select(h => h.GetSkillValue(DefaultSkills.Medicine)));
        }

        [Fact]
        public void ABandageScreenHoldsItsMovie()
        {
            ScreenManager.PushScreen(new BandageScreen());
            // The cast and both Single calls fail unless the pushed screen has exactly one
            // Gauntlet layer holding exactly one movie.
            GauntletMovie movie = ((GauntletLayer)ScreenManager.TopScreen.Layers.Single()).Movies.Single();
            Assert.Equal("BattleBandageScreen", movie.MovieName);
            Assert.IsType<TextWidget>(movie.RootWidgets.Single().Children.Single());
        }
    }
}
