/*
 * Tests the add-on's other mission tools in a field battle: calling a horse with B, delay timers,
 * and stepping through game actions with the arrow keys. Results are read from console output,
 * agent state or the timer list.
 */
using System;
using TaleWorlds.InputSystem;
using TaleWorlds.MountAndBlade;
using Xunit;

namespace BattleBandage.Tests
{
    public class MissionToolTests : HostTest
    {
        [Fact]
        public void BCallsAFreeHorseToThePlayer()
        {
            Battle("Bandage");
            // The horse starts 30 m away. At the stub's 10 m/s a scripted walk takes 3 s, so 4 s
            // of waiting lets it reach the player.
            Agent horse = GameHost.SpawnHorse(30f, 0f);
            string shown = Shown(() => GameHost.Hold(InputKey.B));
            Assert.Contains(Player.Name + ": voice Mount", shown);
            Assert.Contains("一匹Horse正在奔驰而来", shown);
            Assert.Equal("act_pickup_up_begin", Player.Action);
            GameHost.Wait(4f);
            Assert.Equal(0f, horse.Position.Distance(Player.Position));
        }

        [Fact]
        public void AHorseIsCalledOnlyWithin50MetresEvery5SecondsAndNotWhenMounted()
        {
            Battle("Bandage");
            // At 60 m the horse is beyond the 50 m reach, yet a second press right after the first
            // is told to rest. After 5 s the wait is over, but a mounted player gets no message at
            // all.
            GameHost.SpawnHorse(60f, 0f);
            Assert.Contains("附近未能发现空闲的马匹...", Shown(() => GameHost.Hold(InputKey.B)));
            Assert.Contains("稍微歇口气再叫马吧~", Shown(() => GameHost.Hold(InputKey.B)));
            GameHost.Wait(5f);
            GameHost.Ride(Player, GameHost.SpawnHorse(10f, 0f));
            Assert.Empty(Shown(() => GameHost.Hold(InputKey.B)));
        }

        [Fact]
        public void ADelayTimerRunsOnceWhenItsTimeHasPassed()
        {
            Battle("Bandage");
            int runs = 0;
            GameTimerEventManager.Instance.AddTimer(new DelayTimer(1f, () => runs++));
            // 0.5 s falls short of the 1 s delay. One more second passes it, so the timer runs
            // once and is removed.
            GameHost.Wait(0.5f);
            Assert.Equal(0, runs);
            GameHost.Wait(1f);
            Assert.Equal(1, runs);
            Assert.Empty(GameTimerEventManager.Instance.DelayTimerList);
            GameTimerEventManager.Instance.AddTimer(new DelayTimer(1f, () => runs++));
            // Ending the mission is expected to clear a timer that is still pending.
            GameHost.EndMission();
            Assert.Empty(GameTimerEventManager.Instance.DelayTimerList);
        }

        [Fact]
        public void ArrowKeysStepThroughTheGameActionsAndWrap()
        {
            Battle("Bandage");
            // The first tick reports that five actions were loaded.
            Assert.Contains("Load Actions:5", Shown(() => GameHost.Tick(GameHost.TickLength)));
            string shown = Shown(() =>
            {
                // From index 0, Left wraps to the last action, 4. Right then wraps to 0 and steps
                // on to 1.
                GameHost.Hold(InputKey.Left);
                GameHost.Hold(InputKey.Right);
                GameHost.Hold(InputKey.Right);
            });
            Assert.Equal(new[] { "4 action -> act_stand_1", "0 action -> act_pickup_up_begin", "1 action -> act_cheer_1" },
                shown.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
            Assert.Equal("act_cheer_1", Player.Action);
        }
    }
}
