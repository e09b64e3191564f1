/*
 * Mission logic for battlefield bandages. After the mission starts, it reads the main hero's perks
 * to set the bandage count, first heal fraction, group range, mount healing and interruptibility.
 * It then adds two Gauntlet layers: a counter and a hold progress bar. While bandages remain,
 * holding H advances the bar; when the bar completes, UseCureing starts a heal over time.
 * RecuperateHp applies that heal once per second of game time to the agents in cureAgents. Hits
 * cancel the hold and, without the no-break perk, remove the hit agent from healing. A lethal hit
 * taken while holding two or more bandages spends two of them to restore health.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.Engine.Screens;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.View.Screen;

namespace BattleBandage
{
	public class BattleCureLogic : MissionLogic
	{
		//最大绷带数量
		public int MaxBandageCount = 3;

		//当前绷带数量
		private int _nowBandageCount =0;
		//治疗持续时间
		public float DurationTime = 10f;

		//目前经过的时间
		private int NowCount = 0;

		//目标治疗量
		private float _targetCureDose = 5;

		//绷带首次治疗百分数
		private float FirstDose = 0.5f;

		//一些标志
		public bool Curing = false;

		public bool Cured = false;

		/// <summary>
		/// Game-clock time of the last per-second heal step. RecuperateHp compares it with
		/// _gameTime.
		/// </summary>
		private float _nowTime;

		/// <summary>
		/// Read by the field initializer, so it holds whatever Hero.MainHero is when this logic
		/// object is constructed.
		/// </summary>
		private Hero _playerHero =Hero.MainHero;

		//每次治疗量
		private float _cureDose;

		/// <summary>
		/// Agents currently receiving the heal over time. SelectAlly fills it; hits, removals and
		/// full health prune it; EndBandage empties it. It stays null until InitBandageData runs,
		/// which is why the event handlers test it for null.
		/// </summary>
		private List<Agent> cureAgents;

		private bool IsGroupCure = false;

		private float CureRange = 15f;

		//是否治疗骑乘的坐骑
		private bool CureMount = false;

		//是否有绷带不中断
		private bool NoBreak;

		//是否扩大绷带持有数量
		private bool IsAugment = false;

		/// <summary>
		/// True while the hold bar is visible. ShowBandageUI sets it once CanUseBandage passes, and
		/// CloseBandageUI clears it.
		/// </summary>
		public bool IsShow= false;
        private bool IsAthanasy;

        public override MissionBehaviourType BehaviourType { get; }

		/// <summary>
		/// 当前时间
		/// </summary>
		private float _gameTime =>
			MBCommon.GetTime(MBCommon.TimeType.UnpausedSinceLevelStarted);

		public Agent PlayerAgent => base.Mission.MainAgent;

		private MobileParty _playerParty => Campaign.Current.MainParty;

		//绷带进度条UI
		public BandageProgressUI BandageProgress;

		public GauntletLayer BandageLayer;

		//之前的游戏UI
		public BattleUI GameUIManager;

        public GauntletLayer BandageInfoLayer;

        public override void AfterStart()
        {
            InitBandageData();
        }

        public void InitBandageData() 
        {
            LPLog.Instance.LogInfo("初始化战场绷带");
            IsAugment = _playerHero.GetPerkValue(BattleNewSkill.BandageAmountPerk);
            CureMount = _playerHero.GetPerkValue(BattleNewSkill.BandageMountPerk);
            cureAgents = new List<Agent>();
            if (IsAugment) 
            {
                // The amount perk's primary bonus is 2, so the default 3 becomes 5. With this
                // perk, GetCurrentCureDose returns a fixed 0.15.
                MaxBandageCount += (int)BattleNewSkill.BandageAmountPerk.PrimaryBonus;
            }

            if (_playerHero.GetPerkValue(BattleNewSkill.BandageEnhancePerk)) 
            {
                // The enhance bonus is a percentage: 30 raises FirstDose from 0.5 to 0.8.
                FirstDose += BattleNewSkill.BandageEnhancePerk.PrimaryBonus * 0.01f;
            }

            IsGroupCure = _playerHero.GetPerkValue(BattleNewSkill.BandageGroupPerk);
            // CureRange is replaced by the group perk's bonus whether or not the hero has that
            // perk.
            CureRange = BattleNewSkill.BandageGroupPerk.PrimaryBonus;

            NoBreak = _playerHero.GetPerkValue(BattleNewSkill.BandagePowerfulPerk);
            // The count is filled to the maximum before the UI is created, so the first
            // UpdateUIInfo shows the full stock.
            _nowBandageCount = MaxBandageCount;
            TextObject BattleStart = new TextObject("{=bandage-check4}装载 {count} 绷带");
            BattleStart.SetTextVariable("count", MaxBandageCount);
            BattleCureBehavior.DisplayMessage(BattleStart);

            // CreateGameUI must come before UpdateUIInfo, which writes through GameUIManager.
            CreateGameUI();
            CreateBandageProgressUI();
            UpdateUIInfo();
            LPLog.Instance.LogInfo("初始化战场绷带END");
        }


        /// <summary>
        /// 玩家是否存活
        /// </summary>
        /// <returns></returns>
        public bool CheckPlayerAlive() 
        {
            return PlayerAgent != null && PlayerAgent.IsActive();
        }

        public override void OnMissionTick(float dt)
		{
            // With no bandages left, H is ignored entirely, but RecuperateHp still runs so a heal
            // already in progress finishes.
            if (_nowBandageCount >0) 
            {
				// Cured stays true from StartBandage until EndBandage, so holding H during an
				// active heal does not advance the bar.
				if (Mission.InputManager.IsKeyDown(InputKey.H) && !Cured)
				{
                    ShowBandageUI(dt);
				}

                // Releasing H always hides and resets the bar, so progress never carries over
                // between presses.
                if (Mission.InputManager.IsKeyReleased(InputKey.H))
                {
                    CloseBandageUI();
				}
			}

			RecuperateHp(dt);
		}

        private void HarmTest() 
        {
			if (CheckPlayerAlive()) 
            {
                Blow blow = default(Blow);
                blow.InflictedDamage = 70;
                blow.AttackType = AgentAttackType.Standard;
                PlayerAgent.RegisterBlow(blow);

            }
        }

        /// <summary>
        /// 打开绷带UI
        /// </summary>
        /// <param name="dt"></param>
        private void ShowBandageUI(float dt) 
        {
            // The bar ticks before the usability check. If the check fails, the bar stays hidden
            // but still fills, and on completion UseCureing re-checks and reports the reason.
            BandageProgress.Tick(dt);

            if (IsShow)
            {

            }
            else if (CanUseBandage(Mission.InputManager.IsKeyPressed(InputKey.H))) 
            {
				//先缓存
				BandageProgress.RefreshValues();
				BandageProgress.IsEnabled = true;
				IsShow = true;
			}

		}

        /// <summary>
        /// 关闭绷带UI
        /// </summary>
        private void CloseBandageUI()
        {
            IsShow = false;
            // Resetting to 0 makes the next hold start empty and stops Tick from firing the
            // completion callback again.
            BandageProgress.CurrentTime = 0f;
            BandageProgress.IsEnabled = false;
            BandageProgress.RefreshValues();
        }

		private void CreateBandageProgressUI() 
        {
            var screen = (ScreenManager.TopScreen as MissionScreen);
            // UseCureing is the completion callback, so finishing the hold starts the heal.
            BandageProgress = new BandageProgressUI(Mission, UseCureing);
            BandageLayer = new GauntletLayer(-1, "GauntletLayer");
            screen.AddLayer(BandageLayer);

            BandageLayer.LoadMovie("BandageProgress", BandageProgress);
            BandageProgress.MaxTime = 3f;
            // The hold takes 3 seconds, or 1.5 with the quick perk.
            if (_playerHero.GetPerkValue(BattleNewSkill.BandageQuickPerk)) BandageProgress.MaxTime *= 0.5f;
        }

        private void CreateGameUI()
        {
            var screen = (ScreenManager.TopScreen as MissionScreen);
            BandageInfoLayer = new GauntletLayer(-1, "GauntletLayer");
            screen.AddLayer(BandageInfoLayer);

            GameUIManager = new BattleUI();
            BandageInfoLayer.LoadMovie("BattleBandageScreen", GameUIManager);
            GameUIManager.IsEnabled = true;
        }

        private void ClearBandageInfo()
        {
            if (BandageInfoLayer == null) return;
            // Only hides the counter; the layer itself stays on the screen.
            GameUIManager.IsEnabled = false;
        }

        /// <summary>
        /// 结束绷带使用
        /// </summary>
        private void EndBandage() 
        {
            // Called every tick from RecuperateHp while no heal is running; it only clears state,
            // so repeated calls change nothing.
            Cured = false;
            Curing = false;
            cureAgents.Clear();
        }
        /// <summary>
        /// 受攻击事件
        /// </summary>
        /// <param name="affectedAgent"></param>
        /// <param name="affectorAgent"></param>
        /// <param name="damage"></param>
        /// <param name="weaponKind"></param>
        /// <param name="currentWeaponUsageIndex"></param>
        public override void OnAgentHit(Agent affectedAgent, Agent affectorAgent, int damage, int weaponKind, int currentWeaponUsageIndex)
		{
            base.OnAgentHit(affectedAgent, affectorAgent, damage, weaponKind, currentWeaponUsageIndex);

            //判断玩家是否存活
            if (CheckPlayerAlive())
            {
                //绷带足够的情况下必须抵挡
                if (_nowBandageCount >= 2 && PlayerAgent.Health <= 0 && damage > 0) 
                {
					TextObject die_hit1 = new TextObject("{=bandage-die-hit}遭受必死伤害->{damage}点");
                    die_hit1.SetTextVariable("damage",damage);
					BattleCureBehavior.DisplayMessage(die_hit1, new Color(1f, 0f, 0f, 1f));
                    BattleCureBehavior.DisplayMessage(new TextObject("{=bandage-die-hit2}消耗绷带抵消必死伤害!"), new Color(1f, 0f, 0f, 1f));
                    _nowBandageCount -= 2;
                    PlayerAgent.Health = PlayerAgent.HealthLimit * GetCurrentCureDose();
                    UpdateUIInfo();
                }
			}


			//判断恢复目标是否在被打断的时候
			if (cureAgents != null && (cureAgents.Contains(affectedAgent) || IsShow && affectedAgent == PlayerAgent) && damage > 0) 
            {
                if (IsShow)
                {
                    BattleCureBehavior.DisplayMessage(new TextObject("{=bandage-break}治疗被打断!"), new Color(0.8f, 0.2f, 0f, 1f));
                    CloseBandageUI();
                }
                
                if (Curing && !NoBreak)
				{
					if (CheckPlayerAlive() && affectedAgent == PlayerAgent) BattleCureBehavior.DisplayMessage(new TextObject("{=bandage-break2}恢复被打断!"), new Color(0.8f, 0.2f, 0f, 1f));
					// Only the hit agent leaves the heal; any other targets keep healing.
					RemoveCureAgent(affectedAgent);
				}
			}
		}

		/// <summary>
		/// 士兵死亡的时候
		/// </summary>
		/// <param name="affectedAgent"></param>
		/// <param name="affectorAgent"></param>
		/// <param name="agentState"></param>
		/// <param name="killingBlow"></param>
		public override void OnAgentRemoved(Agent affectedAgent, Agent affectorAgent, AgentState agentState, KillingBlow killingBlow)
		{
			// Removal of the player's character hides the bandage counter.
			if (affectedAgent != null && affectedAgent.Character == CharacterObject.PlayerCharacter)
			{
                ClearBandageInfo();
            }

			if (cureAgents != null && cureAgents.Contains(affectedAgent))
			{
				RemoveCureAgent(affectedAgent);
			}
		}

		

		public override void OnRegisterBlow(Agent attacker, Agent victim, GameEntity realHitEntity, Blow b,
			ref AttackCollisionData collisionData)
		{
		}

		/// <summary>
		/// 回复生命值
		/// </summary>
		/// <param name="dt"></param>
		public void RecuperateHp(float dt)
		{
			//判断是否需要停止
			if (!Curing || NowCount >= DurationTime)
			{
				EndBandage();
			}

			// One step runs after more than a second of unpaused time. Resetting _nowTime to now
			// drops the leftover fraction instead of accumulating it.
			if (_gameTime - _nowTime > 1f)
			{
				NowCount++;
				_nowTime = _gameTime;

				for (int i = 0; i < cureAgents.Count; i++) 
                {
					Agent ag = cureAgents[i];
                    // Dead, removed and fully healed agents drop out. Stepping i back keeps the
                    // element that shifted into slot i from being skipped.
                    if (ag == null || !ag.IsActive() || ag.Health >= ag.HealthLimit) 
                    {
                        RemoveCureAgent(ag);
                        i--;
					}
					else ag.Health += _cureDose;
				}
			}


            // Once every target has dropped out, the heal ends even before ten steps.
            if (cureAgents == null || cureAgents.Count == 0) 
            {
                EndBandage();
            }
		}
        /// <summary>
        /// 是否能使用绷带
        /// </summary>
        /// <returns></returns>
        public bool CanUseBandage(bool showHint = true) 
        {
            // The order of the checks decides which message appears: out of bandages, then full
            // health (exact equality), then a heal still running.
            if (!CheckPlayerAlive()) return false; 
            else if (_nowBandageCount <= 0) 
            {
                if(showHint)BattleCureBehavior.DisplayMessage("绷带已用完!");
                return false;
            }
            else if(PlayerAgent.Health == PlayerAgent.HealthLimit) 
            {
                if (showHint) BattleCureBehavior.DisplayMessage("当前生命值已满!");
                return false;
            }
            else if(Curing) 
            {
                if (showHint) BattleCureBehavior.DisplayMessage("上个治疗效果还未结束!", new Color(0f, 0.8f, 0.2f, 1f));
                return false;
            }

            return true;
        }

        public void UseCureing() 
        {
            // Closing first resets the bar even when the check below then fails with a hint.
            CloseBandageUI();
            if (!CanUseBandage()) return;
            StartBandage();
        }

        /// <summary>
        /// 开始治疗
        /// </summary>
        private void StartBandage()
        {
            MBSoundEvent.PlaySound(SoundEvent.GetEventIdFromString("event:/mission/tutorial/vo/riding/pick_mounted_bow"), PlayerAgent.GetWorldPosition().Position);
            Cured = true;
            Curing = true;


            //治疗目标的生命值总共可以回升至
            _targetCureDose = PlayerAgent.HealthLimit * GetCurrentCureDose();
            _cureDose = _targetCureDose / DurationTime;

            //如果是群疗就治疗一半
            if (IsGroupCure) _cureDose *= 0.5f;

            _nowBandageCount--;
            // NowCount and _nowTime are reset after selection, so the first heal step lands about
            // a second later.
            SelectAlly();
            NowCount = 0;
            _nowTime = _gameTime;

			float learningRate = Campaign.Current.Models.CharacterDevelopmentModel.CalculateLearningRate(_playerHero.GetAttributeValue(CharacterAttributesEnum.Intelligence),
				_playerHero.HeroDeveloper.GetFocus(DefaultSkills.Medicine), _playerHero.GetSkillValue(DefaultSkills.Medicine), _playerHero.Level, CharacterAttributes.GetCharacterAttribute(DefaultSkills.Medicine.CharacterAttributeEnum).Name);

            TextObject Recover = new TextObject("{=bandage-recover}已使用绷带回血中.总共可以恢复 {CURE_DOSE}");
            Recover.SetTextVariable("CURE_DOSE", (int)_targetCureDose);
			BattleCureBehavior.DisplayMessage(Recover,new Color(0f, 0.9f, 0.1f, 1f));


			//调整经验值总量
			int expTotal = (int)(learningRate * 10f * (1f - GetCurrentHealthPercent()));
            if (IsGroupCure && cureAgents.Count > 1) 
            {
                TextObject ally_cure = new TextObject("{=bandage-recover2}治疗周围友军 {ALLY_COUNT} 个");
                // The ally count reported is one less than the list size.
                ally_cure.SetTextVariable("ALLY_COUNT", cureAgents.Count -1);
				expTotal = (int)(expTotal * cureAgents.Count* 0.5f);
                BattleCureBehavior.DisplayMessage(ally_cure, new Color(0f, 0.9f, 0.1f, 1f));
            }

			Recover = new TextObject("{=bandage-recover3}增加医疗经验: {ADD_EXP}");
            Recover.SetTextVariable("ADD_EXP", expTotal);
            BattleCureBehavior.DisplayMessage(Recover, new Color(0f, 0.9f, 0.1f, 1f));
            Hero.MainHero?.AddSkillXp(DefaultSkills.Medicine, expTotal);

            UpdateUIInfo();
		}

		/// <summary>
		/// 移除治疗人员
		/// </summary>
		/// <param name="ag"></param>
		public void RemoveCureAgent(Agent ag) 
        {
            if (cureAgents.Contains(ag))
			{
				cureAgents.Remove(ag);
			}
		}

        /// <summary>
        /// 筛选可治疗目标
        /// </summary>
        public void SelectAlly() 
        {
            // In group mode, targets are allies of the player's team within CureRange of the
            // player's 2D position; otherwise the only target is the player.
            cureAgents.Clear();
            if (IsGroupCure)
            {
                cureAgents.AddRange(Mission.GetNearbyAllyAgents(PlayerAgent.GetWorldPosition().AsVec2, CureRange, PlayerAgent.Team));
            }
            else
            {
                cureAgents.Add(PlayerAgent);
            }

            if (CureMount) 
            {
                // The mounts are added while iterating a snapshot, because adding to the list
                // during its own enumeration would throw.
                Agent[] enumCache = cureAgents.ToArray();
                foreach (var now in enumCache) 
                {
                    if (now.MountAgent != null) cureAgents.Add(now.MountAgent);
                }
            }
        }
        
        /// <summary>
        /// 获取当前治疗量
        /// </summary>
        /// <returns></returns>
        private float GetCurrentCureDose() 
        {
            if (IsAugment) 
            {
				// The amount perk overrides both the halving and the enhance bonus.
				return 0.15f;
			}
            else 
            {
                // Each used bandage halves the dose. With a maximum of 3 and one used, 0.5 becomes
                // 0.25, or 0.4 with the enhance perk's 0.8.
                int useCount = MaxBandageCount - _nowBandageCount;
				float target = FirstDose;
				for (int i = 0; i < useCount; i++)
				{
					target *= 0.5f;
				}
				return target;
            }
        }

        /// <summary>
        /// 获取当前玩家生命值百分比
        /// </summary>
        /// <returns></returns>
        private float GetCurrentHealthPercent() 
        {
			if (!CheckPlayerAlive()) return 0f;

			// A fraction from 0 to 1, or 0 when the player is dead.
			return PlayerAgent.Health / PlayerAgent.HealthLimit;
		}

        /// <summary>
        /// 更新UI
        /// </summary>
        private void UpdateUIInfo() 
        {
            // The BattleUI setter notifies on every assignment, so the counter always refreshes.
            GameUIManager.BattleBandageText = _nowBandageCount.ToString();
        }
    }
}
