/*
 * Mission logic that lets the living player call a riderless horse by pressing B. Each tick it
 * creates a LookActions helper if none exists yet, updates it, and advances a cooldown timer. On B
 * it either shows a cooldown message or runs FindHorse. FindHorse starts the cooldown, plays a
 * voice line and pickup animation, then scripts the first free horse within CallRange to move to
 * the player's position and facing.
 */
using System;
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Engine.Screens;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using TaleWorlds.ObjectSystem;
using Agent = TaleWorlds.MountAndBlade.Agent;

namespace BattleBandage
{
    public class CallHorse : MissionLogic
    {
        /// <summary>
        /// 呼唤范围
        /// </summary>
        public float CallRange = 50f;

        /// <summary>
        /// 冷却时间
        /// </summary>
        public float cooldownTime = 5;

        /// <summary>
        /// 当前进度
        /// </summary>
        private LookActions actionlook;

        /// <summary>
        /// nowTime counts the seconds since the last call. IsCooling stays true until it reaches
        /// cooldownTime.
        /// </summary>
        private bool IsCooling;
        private float nowTime;


        private Agent PlayerAgent => base.Mission.MainAgent;

        public override void AfterStart()
        {
            base.AfterStart();
           
        }

        public override void OnMissionTick(float dt)
        {
            if (!CheckPlayerAlive()) return;
            if (actionlook == null) actionlook = new LookActions(PlayerAgent, base.Mission);
            actionlook?.Update(dt);
            if (IsCooling)
            {
                nowTime += dt;
                // With cooldownTime 5 and dt 0.1, IsCooling clears fifty ticks after a call.
                IsCooling = nowTime < cooldownTime;
            }
            if (Mission.InputManager.IsKeyPressed(InputKey.B))
            {
                if (IsCooling)
                {
                    InformationManager.DisplayMessage(new InformationMessage(new TextObject("稍微歇口气再叫马吧~").ToString()));
                }
                else FindHorse();
            }
            
        }

        /// <summary>
        /// 玩家是否存活
        /// </summary>
        /// <returns></returns>
        public bool CheckPlayerAlive()
        {
            return PlayerAgent != null && PlayerAgent.IsActive();
        }

        private void FindHorse() 
        {
            // A mounted player returns before the cooldown starts, so nothing happens and no
            // message appears.
            if (PlayerAgent.HasMount) return;
            /*召唤冷却*/
            nowTime = 0;
            IsCooling = true;

            /*说话*/
            PlayerAgent.MakeVoice(SkinVoiceManager.VoiceType.Mount, SkinVoiceManager.CombatVoiceNetworkPredictionType.NoPrediction);

            PlayerAgent.SetActionChannel(0, ActionIndexCache.Create("act_pickup_up_begin"), true);

            /*寻找马匹*/
            IReadOnlyList<Agent> allAgent = base.Mission.Agents;
            Vec3 PlayerPos = PlayerAgent.GetWorldPosition().Position;
            foreach (Agent ag in allAgent)
            {
                // A free horse is an agent with a non-empty HorseCreationKey and no rider. The
                // first such agent in Mission.Agents within range is chosen, not the nearest.
                if (!string.IsNullOrEmpty(ag.HorseCreationKey) && ag.RiderAgent == null)
                {
                    if (GetPositionBetweenDistance(ag.GetWorldPosition().Position, PlayerPos) > CallRange)
                        continue;
                    WorldFrame worldFrame = new WorldFrame(PlayerAgent.Frame.rotation, new WorldPosition(Mission.Scene, PlayerAgent.Position));
                    // The horse is sent to the player's current position and facing, with attacks
                    // disabled.
                    ag.SetScriptedPositionAndDirection(ref worldFrame.Origin, worldFrame.Rotation.f.AsVec2.RotationInRadians, false, Agent.AIScriptedFrameFlags.NoAttack, "");
                    InformationManager.DisplayMessage(new InformationMessage(new TextObject("一匹" + ag.Name + "正在奔驰而来").ToString()));
                    return;
                }
            }
            InformationManager.DisplayMessage(new InformationMessage(new TextObject("附近未能发现空闲的马匹...").ToString()));
        }

        public static Vec3 GetPositionBetweenDirection(Vec3 p1, Vec3 p2)
        {
            return (p2 - p1).NormalizedCopy();
        }

        public static Vec2 DirFromAngle(float angle)
        {
            // Returns (sin, cos), so an angle of 0 points along +y.
            return new Vec2((float)Math.Sin(angle), (float)Math.Cos(angle));
        }

        public static float GetPositionBetweenDistance(Vec3 p1, Vec3 p2)
        {
            // Straight-line distance in three dimensions.
            return p1.Distance(p2);
        }
    }
}
