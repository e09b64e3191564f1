// Stand-in for the game's own part (the host), shared by the launcher and the tests: it starts the game process, loads the
// modules from their SubModule.xml, starts campaigns, opens missions, feeds keys on ticks of its clock and ends them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using SandBox;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.Engine.Screens;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade.View.Screen;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.MountAndBlade
{
    public static class GameHost
    {
        public const float TickLength = 0.1f;

        public static List<MBSubModuleBase> SubModules { get; } = new List<MBSubModuleBase>();

        /// <summary>
        /// Fresh engine state; then each SubModule of every Modules/*/SubModule.xml is created from its DLLName (a file in
        /// the game folder) and SubModuleClassType, and loaded.
        /// </summary>
        public static void StartProcess()
        {
            Game.Current = null;
            Campaign.Current = null;
            Mission.Current = null;
            MBObjectManager.Instance = new MBObjectManager();
            UIResourceManager.Reset();
            ScreenManager.Reset();
            SubModules.Clear();
            foreach (string file in Directory.GetDirectories(BasePath.Name + "Modules").Select(m => Path.Combine(m, "SubModule.xml")).Where(File.Exists))
            {
                XmlDocument module = new XmlDocument();
                module.Load(file);
                foreach (XmlElement subModule in module.SelectNodes("/Module/SubModules/SubModule"))
                {
                    Assembly dll = Assembly.Load(AssemblyName.GetAssemblyName(BasePath.Name + subModule["DLLName"].GetAttribute("value")));
                    SubModules.Add((MBSubModuleBase)Activator.CreateInstance(dll.GetType(subModule["SubModuleClassType"].GetAttribute("value"), true)));
                }
            }
            Each(m => m.OnSubModuleLoad());
            Each(m => m.OnBeforeInitialModuleScreenSetAsRoot());
        }

        /// <summary>Starts a new campaign, or a loaded save when isNew is false, with a CampaignGameStarter unless another starter is given.</summary>
        public static void StartCampaign(bool isNew, IGameStarter starter = null) => StartGame(new Campaign(), isNew, starter ?? new CampaignGameStarter());

        /// <summary>Starts a game with no campaign and a starter of its own, as a custom battle does.</summary>
        public static void StartCustomBattle() => StartGame(null, true, new CustomBattleStarter());

        private class CustomBattleStarter : IGameStarter
        {
        }

        /// <summary>A game still running ends first, as on the way back to the menu.</summary>
        private static void StartGame(Campaign campaign, bool isNew, IGameStarter starter)
        {
            if (Game.Current != null)
                EndGame();
            Game game = Game.Current = new Game();
            Campaign.Current = campaign;
            Each(m => m.OnGameStart(game, starter));
            Each(m => m.BeginGameStart(game));
            if (isNew && campaign != null)
                Each(m => m.OnCampaignStart(game, starter));
            Each(m =>
            {
                while (!m.DoLoading(game))
                {
                }
            });
            Each(m =>
            {
                if (isNew)
                    m.OnNewGameCreated(game, starter);
                else
                    m.OnGameLoaded(game, starter);
            });
            (starter as CampaignGameStarter)?.CampaignBehaviors.ForEach(b => b.RegisterEvents());
            Each(m => m.OnGameInitializationFinished(game));
        }

        /// <summary>Opens a field battle, arena practice, tournament or town visit (no combat) with the player's agent at (0, 0).</summary>
        public static Mission OpenMission(string kind)
        {
            if (!new[] { "battle", "arena", "tournament", "town" }.Contains(kind))
                throw new ArgumentException("no mission " + kind);
            Mission mission = Mission.Current = new Mission();
            mission.CombatType = kind == "town" ? Mission.MissionCombatType.NoCombat : Mission.MissionCombatType.Combat;
            if (kind == "arena")
                mission.AddMissionBehaviour(new ArenaPracticeFightMissionController());
            if (kind == "tournament")
                mission.AddMissionBehaviour(new TournamentFightMissionController());
            CharacterObject player = CharacterObject.PlayerCharacter;
            mission.MainAgent = Spawn(new Agent(player.StringId, 100f, new Vec3(0f, 0f), new Team(), player, null));
            MBCommon.StartLevel();
            ScreenManager.PushScreen(new MissionScreen());
            Each(m => m.OnMissionBehaviourInitialize(mission));
            CampaignEvents.OnMissionStartedEvent.Invoke(mission);
            mission.ForEachBehaviour(b => b.AfterStart());
            return mission;
        }

        public static Agent SpawnAlly(float x, float y) => Spawn(new Agent("Soldier", 100f, new Vec3(x, y), Mission.Current.MainAgent.Team, null, null));

        public static Agent SpawnHorse(float x, float y) => Spawn(new Agent("Horse", 200f, new Vec3(x, y), null, null, "horse"));

        private static Agent Spawn(Agent agent)
        {
            Mission.Current.Agents.Add(agent);
            return agent;
        }

        public static void Ride(Agent rider, Agent mount)
        {
            rider.MountAgent = mount;
            mount.RiderAgent = rider;
            mount.Position = rider.Position;
        }

        /// <summary>One tick: the keys down, the clock, every mission behaviour, every module, then the top screen.</summary>
        public static void Tick(float dt, params InputKey[] keysDown)
        {
            Mission mission = Mission.Current;
            mission?.Input.SetKeys(keysDown);
            MBCommon.Advance(dt);
            mission?.Agents.ForEach(a => a.Tick(dt));
            mission?.ForEachBehaviour(b => b.OnMissionTick(dt));
            Each(m => m.OnApplicationTick(dt));
            ScreenManager.Tick(dt);
        }

        /// <summary>Ticks for that long with the keys down.</summary>
        public static void Wait(float seconds, params InputKey[] keysDown)
        {
            for (int i = (int)Math.Round(seconds / TickLength); i > 0; i--)
                Tick(TickLength, keysDown);
        }

        /// <summary>Ticks for that long with the key down, then one tick with it released; a press is the shortest hold.</summary>
        public static void Hold(InputKey key, float seconds = TickLength)
        {
            Wait(seconds, key);
            Tick(TickLength);
        }

        public static void EndMission()
        {
            Mission.Current.ForEachBehaviour(b => b.OnBattleEnded());
            ScreenManager.PopScreen();
            Mission.Current = null;
        }

        public static void EndGame()
        {
            if (Mission.Current != null)
                EndMission();
            Each(m => m.OnGameEnd(Game.Current));
            Game.Current = null;
            Campaign.Current = null;
        }

        private static void Each(Action<MBSubModuleBase> hook) => SubModules.ForEach(hook);
    }
}
