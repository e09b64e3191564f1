/*
 * View model for a hold-to-use progress bar. The mission logic creates it with a completion
 * callback and sets MaxTime. On each frame the key is held, Tick adds the elapsed seconds to
 * CurrentTime. Once CurrentTime reaches MaxTime, Tick invokes the callback on every call until
 * CurrentTime is reset. The property setters raise change notifications only when the value
 * actually differs, so the bound Gauntlet movie refreshes only on real changes.
 */
using System;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

namespace BattleBandage
{
    public class BandageProgressUI: ViewModel
	{
        private Mission _mission;

        private float _maxTime;

        private float _currentTime;

        /// <summary>
        /// 提示文本
        /// </summary>
        private string _bandageHint;

		/// <summary>
		/// 动作回调
		/// </summary>
		private Action _completeAction;

        /// <summary>
        /// 显示状态
        /// </summary>
		private bool _isEnabled;

		[DataSourceProperty]
		public bool IsEnabled
		{
			get
			{
				return this._isEnabled;
			}
			set
			{
				if (value != this._isEnabled)
				{
					this._isEnabled = value;
					base.OnPropertyChanged("IsEnabled"); 
				}
			}
		}

		[DataSourceProperty]
		public string BandageHint
		{
			get
			{
				return this._bandageHint;
			}
			set
			{
				if (value != this._bandageHint)
				{
					this._bandageHint = value;
					base.OnPropertyChanged("BandageHint");
				}
			}
		}
		[DataSourceProperty]
		public float MaxTime
		{
			get
			{
				return this._maxTime;
			}
			set
			{
				if (value != this._maxTime)
				{
					this._maxTime = value;
					base.OnPropertyChanged("MaxTime");
				}
			}
		}

		[DataSourceProperty]
		public float CurrentTime
		{
			get
			{
				return this._currentTime;
			}
			set
			{
				if (value != this._currentTime)
				{
					this._currentTime = value;
					base.OnPropertyChanged("CurrentTime");
				}
			}
		}

		public BandageProgressUI(Mission mission,Action ac)
        {
            _mission = mission;
            _completeAction = ac;
			// Filling the hint here means the bound text already has a value before the bar is
			// first shown.
			this.RefreshValues();
		}

		public override void RefreshValues()
		{
			base.RefreshValues();
			
            BandageHint = new TextObject("{=bandage-hint}Ready to use bandage...").ToString();
		}


        /// <summary>
        /// 进度条tick
        /// </summary>
        /// <param name="dt"></param>
        public void Tick(float dt) 
        {
            // Time is added even while the bar is hidden. With MaxTime 3 and dt 0.5, the sixth
            // call reaches 3 and fires the callback.
            CurrentTime+=dt;
            if (CurrentTime >= MaxTime) 
            {
                // The callback that BattleCureLogic passes in resets CurrentTime through
                // CloseBandageUI. Without that reset, this would fire again on every following
                // tick.
                _completeAction?.Invoke();
            }
        }


    }
}
