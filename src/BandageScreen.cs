/*
 * A screen that creates a BattleBandageView and adds that view's Gauntlet layer when it
 * initializes, so the view's movie is shown. Its frame tick does nothing.
 */
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.Engine.Screens;
using TaleWorlds.GauntletUI.Data;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.View.Screen;

namespace BattleBandage
{
    public class BandageScreen : ScreenBase
    {
        private readonly BattleBandageView _bandageView;

        private bool OldGameStateManagerDisabled;

		public BandageScreen()
        {
            _bandageView = new BattleBandageView();
        }



        protected override void OnInitialize()
		{
			// The layer is already built in the BattleBandageView constructor, so it exists by the
			// time it is added here.
			base.AddLayer(this._bandageView.GauntletLayer);

		}

		protected override void OnFrameTick(float dt)
		{

		}
	}
}
