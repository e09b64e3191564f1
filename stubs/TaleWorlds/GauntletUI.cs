// Stand-in for the game's TaleWorlds.GauntletUI, TaleWorlds.TwoDimension and TaleWorlds.InputSystem: only what the
// add-on calls, plus what the host drives. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Library;

namespace TaleWorlds.GauntletUI
{
    public class UIContext
    {
    }

    public class Brush
    {
        public float GlobalAlphaFactor { get; set; } = 1f;
    }

    public class Widget
    {
        public bool IsVisible { get; set; } = true;

        public Brush Brush { get; } = new Brush();

        public List<Widget> Children { get; } = new List<Widget>();

        /// <summary>
        /// The context is ignored here, while the game's widget keeps it as its Context.
        /// </summary>
        public Widget(UIContext context)
        {
        }

        public void SetGlobalAlphaRecursively(float alphaFactor)
        {
            Brush.GlobalAlphaFactor = alphaFactor;
            Children.ForEach(c => c.SetGlobalAlphaRecursively(alphaFactor));
        }

        protected internal virtual void OnLateUpdate(float dt)
        {
        }

        internal void LateUpdate(float dt)
        {
            OnLateUpdate(dt);
            Children.ForEach(c => c.LateUpdate(dt));
        }
    }

    public class TextWidget : Widget
    {
        public string Text { get; set; }

        public TextWidget(UIContext context) : base(context)
        {
        }
    }

    public class SliderWidget : Widget
    {
        public float ValueFloat { get; set; }

        public float MaxValueFloat { get; set; }

        public SliderWidget(UIContext context) : base(context)
        {
        }
    }
}

namespace TaleWorlds.TwoDimension
{
    public interface ITexture
    {
    }

    public class Texture
    {
        public ITexture PlatformTexture { get; }

        public Texture(ITexture platformTexture)
        {
            PlatformTexture = platformTexture;
        }
    }

    public class ResourceContext
    {
    }

    public class SpriteData
    {
        public Dictionary<string, SpriteCategory> SpriteCategories { get; } = new Dictionary<string, SpriteCategory>();

        public Dictionary<string, Sprite> SpriteNames { get; } = new Dictionary<string, Sprite>();
    }

    public class SpriteCategory
    {
        public Vec2i[] SheetSizes { get; set; }

        public List<Texture> SpriteSheets { get; } = new List<Texture>();

        /// <summary>
        /// All three arguments are ignored here, while the game's category keeps its name and sheet
        /// count.
        /// </summary>
        public SpriteCategory(string name, SpriteData spriteData, int spriteSheetCount)
        {
        }

        /// <summary>One sheet for each of SheetSizes; with nothing to draw, each is blank until the caller sets it.</summary>
        public void Load(ResourceContext resourceContext, ResourceDepot resourceDepot)
        {
            SpriteSheets.Clear();
            SpriteSheets.AddRange(SheetSizes.Select(size => new Texture(null)));
        }
    }

    public class SpritePart
    {
        public int SheetID { get; set; }

        public int SheetX { get; set; }

        public int SheetY { get; set; }

        public SpritePart(string name, SpriteCategory category, int width, int height)
        {
        }

        /// <summary>Works out where the part lies on its sheet, which only a renderer needs.</summary>
        public void UpdateInitValues()
        {
        }
    }

    public abstract class Sprite
    {
        public string Name { get; }

        protected Sprite(string name)
        {
            Name = name;
        }
    }

    public class SpriteGeneric : Sprite
    {
        /// <summary>
        /// The part is ignored here, unlike the game's sprite, which keeps it and draws from it.
        /// </summary>
        public SpriteGeneric(string name, SpritePart spritePart) : base(name)
        {
        }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

        public static float Lerp(float valueFrom, float valueTo, float amount) => valueFrom + (valueTo - valueFrom) * amount;
    }
}

namespace TaleWorlds.InputSystem
{
    public enum InputKey
    {
        /// <summary>
        /// Only four keys exist in this stub, so parsing any other key name the game's InputKey has
        /// fails.
        /// </summary>
        H,
        B,
        Left,
        Right
    }

    public interface IInputContext
    {
        bool IsKeyDown(InputKey key);

        bool IsKeyPressed(InputKey key);

        bool IsKeyReleased(InputKey key);
    }

    /// <summary>The keys down on this tick and on the last one.</summary>
    public class InputContext : IInputContext
    {
        private HashSet<InputKey> _down = new HashSet<InputKey>();
        private HashSet<InputKey> _lastDown = new HashSet<InputKey>();

        public bool IsKeyDown(InputKey key) => _down.Contains(key);

        public bool IsKeyPressed(InputKey key) => _down.Contains(key) && !_lastDown.Contains(key);

        public bool IsKeyReleased(InputKey key) => !_down.Contains(key) && _lastDown.Contains(key);

        internal void SetKeys(IEnumerable<InputKey> keys)
        {
            _lastDown = _down;
            _down = new HashSet<InputKey>(keys);
        }
    }
}
