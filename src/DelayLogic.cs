/*
 * Battle-time timers. DelayLogic, added as a mission logic, forwards each mission tick to the
 * process-wide GameTimerEventManager. The manager updates every queued DelayTimer and drops the
 * ones that have ended. A DelayTimer checks the engine's tick clock against its start time and
 * duration, and runs its EndAction once it has expired.
 */
using System;
using System.Collections.Generic;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

namespace BattleBandage
{

    public class DelayLogic : MissionLogic
    {
        public override void OnMissionTick(float dt)
        {
            GameTimerEventManager.Instance.Update(dt);
        }
        public override void OnBattleEnded()
        {
            base.OnBattleEnded();
            GameTimerEventManager.Instance.Reset();
        }
    }

    public class GameTimerEventManager
    {
        private static GameTimerEventManager _instance;
        /// <summary>
        /// Created lazily on first use and kept for the whole process. Reset, called when a battle
        /// ends, drops the timers still in DelayTimerList so that none runs in a later mission.
        /// </summary>
        public static GameTimerEventManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new GameTimerEventManager();
                return _instance;
            }
        }

        public List<DelayTimer> DelayTimerList = new List<DelayTimer>();
        public void AddTimer(DelayTimer timer)
        {
            DelayTimerList.Add(timer);
        }

        private List<int> moveUnits = new List<int>();

        public void Reset()
        {
            moveUnits.Clear();
            DelayTimerList.Clear();
        }
        /// <summary>
        /// Removing an ended timer shifts the later ones down, so i is stepped back to visit the
        /// one that moved. With [A, B, C] and A ending at i 0, i becomes -1 and then 0, so B is
        /// next. Count is read on every pass, so timers added by an EndAction run in the same
        /// sweep.
        /// </summary>
        public void Update(float dt)
        {
            for (int i = 0; i < DelayTimerList.Count; i++)
            {
                var t = DelayTimerList[i];

                t.Update(dt);
                if (t.IsEnd)
                {
                    DelayTimerList.Remove(t);
                    i--;
                }
            }
        }
    }

    /// <summary>
    /// 基于战场时间的计时器
    /// </summary>
    public class DelayTimer
    {
        /// <summary>
        /// 结束事件
        /// </summary>
        public Action EndAction;

        TaleWorlds.Core.Timer _timer;

        private float _gameTime
        {
            get => MBCommon.GetTime(MBCommon.TimeType.Tick);
        }

        public bool IsLoop;
        public bool IsEnd = false;
        public DelayTimer(float duration, Action expireAction, bool isLoop = false)
        {
            this.EndAction = expireAction;
            this.IsLoop = isLoop;
            _timer = new TaleWorlds.Core.Timer(_gameTime, duration, isLoop);
        }

        /// <summary>
        /// The dt argument is not used; expiry is judged from MBCommon tick time. Unless the timer
        /// loops, IsEnd is set before EndAction runs, so the manager removes it in the same sweep.
        /// </summary>
        public void Update(float dt)
        {

            if (_timer.Check(_gameTime))
            {
                IsEnd = !IsLoop;
                EndAction?.Invoke();
            }
        }
    }
}
