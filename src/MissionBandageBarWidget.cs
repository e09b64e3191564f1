/*
 * Slider widget that fades itself and its children in while its value is above zero, and out when
 * it is zero. On the first late update it sets the alpha to 0. Each frame after that, it moves the
 * alpha part of the way toward the target, scaled by the fade multiplier.
 */
using TaleWorlds.GauntletUI;
using TaleWorlds.TwoDimension;

namespace BattleBandage
{
    public class MissionBandageBarWidget : SliderWidget
    {
        private bool _initialized;

        private float CurrentAlpha => this.Brush.GlobalAlphaFactor;

        public float FadeInMultiplier { get; set; } = 1;

        public float FadeOutMultiplier { get; set; } = 1;

        public MissionBandageBarWidget(UIContext context) : base(context)
        {
        }

        protected override void OnLateUpdate(float dt)
        {
            base.OnLateUpdate(dt);

            if (!_initialized) 
            {
				this.SetGlobalAlphaRecursively(0);
				_initialized = true;
            }

            float multiplier = base.ValueFloat > 0f ? FadeInMultiplier : FadeOutMultiplier;
            float target = (base.ValueFloat > 0.0 ? 1 : 0);

            // With alpha 0, target 1 and multiplier 1, the alpha goes 0.2, then 0.36, then 0.488.
            // The clamp keeps it within 0 to 1 when large multipliers overshoot.
            float finalTarget = Mathf.Clamp(Mathf.Lerp(CurrentAlpha, target, multiplier * 0.2f), 0f, 1f);

            this.SetGlobalAlphaRecursively(finalTarget);

        }
    }
}
