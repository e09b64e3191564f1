/*
 * Builds a Gauntlet layer at construction and loads the "BattleBandageScreen" movie into it, bound
 * to a fresh BattleUI view model. The layer is exposed so a screen can add it.
 */
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.Engine.Screens;
using TaleWorlds.GauntletUI.Data;
using TaleWorlds.Library;

namespace BattleBandage
{
    /// <summary>
    /// 绷带视图
    /// </summary>
    public class BattleBandageView
    {
		/// <summary>
		/// 视图之间的响应
		/// </summary>
		private GauntletMovie _viewMovie;

		public GauntletLayer GauntletLayer { get; private set; }

		public BattleBandageView()
		{
			this.GauntletLayer = new GauntletLayer(1, "GauntletLayer");
			
			this.GauntletLayer.LoadMovie("BattleBandageScreen", new BattleUI());
		}
	}
}
