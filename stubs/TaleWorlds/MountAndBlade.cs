// Stand-in for the game's TaleWorlds.MountAndBlade (with Diamond and View.Screen) and SandBox: only what the add-on
// calls, plus what the host drives.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Engine.Screens;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;

namespace TaleWorlds.MountAndBlade
{
    /// <summary>A module's entry point. The protected hooks are protected internal here so that the host can call them.</summary>
    public abstract class MBSubModuleBase
    {
        protected internal virtual void OnSubModuleLoad()
        {
        }

        protected internal virtual void OnBeforeInitialModuleScreenSetAsRoot()
        {
        }

        protected internal virtual void OnGameStart(Game game, IGameStarter gameStarterObject)
        {
        }

        protected internal virtual void OnApplicationTick(float dt)
        {
        }

        public virtual void BeginGameStart(Game game)
        {
        }

        public virtual void OnCampaignStart(Game game, object starterObject)
        {
        }

        public virtual void OnMultiplayerGameStart(Game game, object starterObject)
        {
        }

        public virtual bool DoLoading(Game game) => true;

        public virtual void OnNewGameCreated(Game game, object initializerObject)
        {
        }

        public virtual void OnGameLoaded(Game game, object initializerObject)
        {
        }

        public virtual void OnGameInitializationFinished(Game game)
        {
        }

        public virtual void OnMissionBehaviourInitialize(Mission mission)
        {
        }

        public virtual void OnGameEnd(Game game)
        {
        }
    }

    public enum MissionBehaviourType
    {
        Logic,
        Other
    }

    public abstract class MissionBehaviour
    {
        public Mission Mission { get; internal set; }

        public virtual MissionBehaviourType BehaviourType => MissionBehaviourType.Other;

        public virtual void AfterStart()
        {
        }

        public virtual void OnMissionTick(float dt)
        {
        }

        public virtual void OnAgentHit(Agent affectedAgent, Agent affectorAgent, int damage, int weaponKind, int currentWeaponUsageIndex)
        {
        }

        public virtual void OnAgentRemoved(Agent affectedAgent, Agent affectorAgent, AgentState agentState, KillingBlow blow)
        {
        }

        public virtual void OnRegisterBlow(Agent attacker, Agent victim, GameEntity realHitEntity, Blow b, ref AttackCollisionData collisionData)
        {
        }

        public virtual void OnBattleEnded()
        {
        }
    }

    public abstract class MissionLogic : MissionBehaviour
    {
        public override MissionBehaviourType BehaviourType => MissionBehaviourType.Logic;
    }

    public struct AttackCollisionData
    {
    }

    public class Team
    {
    }

    public class Mission : IMission
    {
        public enum MissionCombatType
        {
            Combat,
            NoCombat
        }

        public static Mission Current { get; internal set; }

        public Agent MainAgent { get; internal set; }

        public IInputContext InputManager => Input;

        internal readonly InputContext Input = new InputContext();

        public Scene Scene { get; } = new Scene();

        public MissionCombatType CombatType { get; internal set; }

        public List<Agent> Agents { get; } = new List<Agent>();

        public List<MissionBehaviour> MissionBehaviours { get; } = new List<MissionBehaviour>();

        public T GetMissionBehaviour<T>() where T : MissionBehaviour => MissionBehaviours.OfType<T>().FirstOrDefault();

        public void AddMissionBehaviour(MissionBehaviour behaviour)
        {
            behaviour.Mission = this;
            MissionBehaviours.Add(behaviour);
        }

        /// <summary>The active agents of that team within radius of center, the player among them.</summary>
        public IEnumerable<Agent> GetNearbyAllyAgents(Vec2 center, float radius, Team team) =>
            Agents.Where(a => a.IsActive() && a.Team == team && a.Position.Distance(new Vec3(center.x, center.y, a.Position.z)) <= radius);

        internal void ForEachBehaviour(Action<MissionBehaviour> action) => MissionBehaviours.ToList().ForEach(action);
    }

    public class Agent
    {
        public enum AIScriptedFrameFlags
        {
            None,
            NoAttack
        }

        /// <summary>How fast an agent walks to a scripted position, in metres a second.</summary>
        private const float Speed = 10f;

        private Vec3? _scriptedPosition;

        public string Name { get; }

        public float Health { get; set; }

        public float HealthLimit { get; }

        public Vec3 Position { get; internal set; }

        public MatrixFrame Frame => new MatrixFrame(Mat3.Identity, Position);

        public Team Team { get; }

        public BasicCharacterObject Character { get; }

        public string HorseCreationKey { get; }

        public Agent MountAgent { get; internal set; }

        public Agent RiderAgent { get; internal set; }

        public bool HasMount => MountAgent != null;

        public AgentState State { get; private set; }

        /// <summary>The name of the last action set on the agent.</summary>
        public string Action { get; private set; }

        internal Agent(string name, float healthLimit, Vec3 position, Team team, BasicCharacterObject character, string horseCreationKey)
        {
            Name = name;
            Health = HealthLimit = healthLimit;
            Position = position;
            Team = team;
            Character = character;
            HorseCreationKey = horseCreationKey;
        }

        public bool IsActive() => State == AgentState.Active;

        public WorldPosition GetWorldPosition() => new WorldPosition(Mission.Current.Scene, Position);

        public void MakeVoice(SkinVoiceManager.VoiceType voiceType, SkinVoiceManager.CombatVoiceNetworkPredictionType predictionType)
        {
            // Writes the voice type to the console instead of playing it, so tests read it from
            // captured output.
            Console.WriteLine(Name + ": voice " + voiceType);
        }

        public void SetActionChannel(int channelNo, ActionIndexCache actionIndexCache, bool ignorePriority = false, ulong additionalFlags = 0UL,
            float blendWithNextActionFactor = 0f, float actionSpeed = 1f, float blendInPeriod = -0.2f, float blendOutPeriodToNoAnim = 0.4f,
            float startProgress = 0f, bool useLinearSmoothing = false, float blendOutPeriod = -0.2f, int actionShift = 0, bool forceFaceMorphRestart = true)
        {
            // Records only the action's name. The channel and every blend, speed and flag argument
            // are ignored, whereas the game plays the animation.
            Action = actionIndexCache.Name;
        }

        /// <summary>The agent walks to that position over the next ticks.</summary>
        public void SetScriptedPositionAndDirection(ref WorldPosition scriptedPosition, float scriptedDirection, bool addHumanLikeDelay,
            AIScriptedFrameFlags additionalFlags = AIScriptedFrameFlags.None, string debugString = "")
        {
            // Keeps only the target. Direction, human-like delay and flags are ignored, and Tick
            // walks the agent there in a straight line at Speed rather than along the game's
            // navigation.
            _scriptedPosition = scriptedPosition.Position;
        }

        /// <summary>
        /// Health drops by the damage, and every behaviour's OnAgentHit runs while the agent is still active. Only if its
        /// health is still 0 or below after them does the agent die, and then every OnAgentRemoved runs.
        /// </summary>
        public void RegisterBlow(Blow blow)
        {
            Health -= blow.InflictedDamage;
            // The affector is always null here and the weapon kind and usage index are zero,
            // whereas the game passes the agent that struck.
            Mission.Current.ForEachBehaviour(b => b.OnAgentHit(this, null, blow.InflictedDamage, 0, 0));
            if (Health > 0f)
                return;
            State = AgentState.Killed;
            Mission.Current.ForEachBehaviour(b => b.OnAgentRemoved(this, null, AgentState.Killed, default(KillingBlow)));
        }

        internal void Tick(float dt)
        {
            if (_scriptedPosition == null || !IsActive())
                return;
            Vec3 way = _scriptedPosition.Value - Position;
            Position = way.Length <= Speed * dt ? _scriptedPosition.Value : Position + way.NormalizedCopy() * (Speed * dt);
        }
    }

    public class ActionIndexCache
    {
        public string Name { get; private set; }

        public static ActionIndexCache Create(string actName) => new ActionIndexCache { Name = actName };
    }

    public static class MBSoundEvent
    {
        public static void PlaySound(int soundCodeId, Vec3 position)
        {
            // Prints the event's name instead of playing a sound, and the position is ignored.
            Console.WriteLine("sound " + SoundEvent.EventNames[soundCodeId]);
        }
    }

    /// <summary>The host's clock: advanced by each tick, and from zero at a mission's opening for UnpausedSinceLevelStarted.</summary>
    public static class MBCommon
    {
        public enum TimeType
        {
            Tick,
            UnpausedSinceLevelStarted
        }

        private static float _time;
        private static float _levelTime;

        public static float GetTime(TimeType timeType) => timeType == TimeType.UnpausedSinceLevelStarted ? _levelTime : _time;

        internal static void Advance(float dt)
        {
            _time += dt;
            _levelTime += dt;
        }

        internal static void StartLevel() => _levelTime = 0f;
    }
}

namespace TaleWorlds.MountAndBlade.Diamond
{
    public class ItemData
    {
        public string TypeId;
    }
}

namespace TaleWorlds.MountAndBlade.View.Screen
{
    public class MissionScreen : ScreenBase
    {
    }
}

namespace SandBox
{
    public class ArenaPracticeFightMissionController : TaleWorlds.MountAndBlade.MissionLogic
    {
    }

    public class TournamentFightMissionController : TaleWorlds.MountAndBlade.MissionLogic
    {
    }
}
