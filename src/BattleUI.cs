/*
 * View model for the bandage counter layer: BattleBandageText carries the remaining count as a
 * string, and IsEnabled toggles visibility.
 */
using TaleWorlds.Library;

namespace BattleBandage
{
    public class BattleUI : ViewModel
    {
        //绷带数量信息
        private string _bandageInfo;

        private bool _isEnabled;

        [DataSourceProperty]
        public string BattleBandageText
        {
            get
            {
               return _bandageInfo;
            }

            set
            {
                // Unlike IsEnabled, this setter raises a notification on every assignment, even
                // when the value is unchanged.
                _bandageInfo = value;
                OnPropertyChanged("BattleBandageText");
            }
        }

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

    }
}
