// Stand-in for the game's TaleWorlds.Engine (with Screens and GauntletUI) and TaleWorlds.GauntletUI.Data: only what the
// add-on calls, plus what the host drives. Nothing is drawn: a movie is a tree of widgets bound to its view model.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using TaleWorlds.Engine.Screens;
using TaleWorlds.GauntletUI;
using TaleWorlds.GauntletUI.Data;
using TaleWorlds.Library;
using TaleWorlds.TwoDimension;

namespace TaleWorlds.Engine
{
    public class Texture
    {
        public int Width { get; private set; }

        public int Height { get; private set; }

        /// <summary>Width and height are read from the PNG header.</summary>
        public static Texture LoadTextureFromPath(string fileName, string folder)
        {
            // Only the first 24 bytes are read and no pixels are loaded, unlike the engine, which
            // loads the whole image as a texture.
            byte[] header = new byte[24];
            using (FileStream file = File.OpenRead(Path.Combine(folder, fileName)))
                file.Read(header, 0, header.Length);
            Func<int, int> bigEndian = i => header[i] << 24 | header[i + 1] << 16 | header[i + 2] << 8 | header[i + 3];
            return new Texture { Width = bigEndian(16), Height = bigEndian(20) };
        }
    }

    public class Scene
    {
    }

    public class GameEntity
    {
    }

    public struct WorldPosition
    {
        public Vec3 Position { get; }

        public Vec2 AsVec2 => Position.AsVec2;

        /// <summary>
        /// The scene is ignored here, while the game's world position keeps it along with the
        /// point.
        /// </summary>
        public WorldPosition(Scene scene, Vec3 position)
        {
            Position = position;
        }
    }

    public struct WorldFrame
    {
        public Mat3 Rotation;
        public WorldPosition Origin;

        public WorldFrame(Mat3 rotation, WorldPosition origin)
        {
            Rotation = rotation;
            Origin = origin;
        }
    }

    public static class SoundEvent
    {
        internal static readonly List<string> EventNames = new List<string>();

        /// <summary>
        /// Ids are handed out here in order of first request, starting from 0, instead of coming
        /// from the engine's sound events.
        /// </summary>
        public static int GetEventIdFromString(string eventId)
        {
            if (!EventNames.Contains(eventId))
                EventNames.Add(eventId);
            return EventNames.IndexOf(eventId);
        }
    }
}

namespace TaleWorlds.Engine.Screens
{
    public abstract class ScreenLayer
    {
        protected internal virtual void Tick(float dt)
        {
        }
    }

    public abstract class ScreenBase
    {
        public List<ScreenLayer> Layers { get; } = new List<ScreenLayer>();

        public void AddLayer(ScreenLayer layer)
        {
            Layers.Add(layer);
        }

        protected internal virtual void OnInitialize()
        {
        }

        protected internal virtual void OnFrameTick(float dt)
        {
        }
    }

    public static class ScreenManager
    {
        private static readonly List<ScreenBase> Screens = new List<ScreenBase>();

        public static ScreenBase TopScreen => Screens.LastOrDefault();

        public static void PushScreen(ScreenBase screen)
        {
            Screens.Add(screen);
            screen.OnInitialize();
        }

        public static void PopScreen()
        {
            Screens.RemoveAt(Screens.Count - 1);
        }

        /// <summary>Runs the top screen and its layers.</summary>
        internal static void Tick(float dt)
        {
            ScreenBase top = TopScreen;
            top?.OnFrameTick(dt);
            top?.Layers.ToList().ForEach(l => l.Tick(dt));
        }

        internal static void Reset() => Screens.Clear();
    }
}

namespace TaleWorlds.Engine.GauntletUI
{
    public class GauntletLayer : ScreenLayer
    {
        public List<GauntletMovie> Movies { get; } = new List<GauntletMovie>();

        /// <summary>
        /// Both arguments are ignored in this stub, whereas the game uses localOrder to order its
        /// layers.
        /// </summary>
        public GauntletLayer(int localOrder, string categoryId = "GauntletLayer")
        {
        }

        /// <summary>Loads GUI/Prefabs/movieName.xml from the first module under the game folder that has it.</summary>
        public GauntletMovie LoadMovie(string movieName, ViewModel dataSource)
        {
            // Any folder under Modules counts here, loaded or not, taken in the order
            // Directory.GetDirectories returns it, whereas the game looks only in the loaded
            // modules.
            string file = Directory.GetDirectories(BasePath.Name + "Modules")
                .Select(module => Path.Combine(module, "GUI/Prefabs/" + movieName + ".xml")).FirstOrDefault(File.Exists);
            if (file == null)
                throw new FileNotFoundException("No module has the movie " + movieName);
            XmlDocument prefab = new XmlDocument();
            prefab.Load(file);
            GauntletMovie movie = new GauntletMovie(movieName, dataSource, prefab.DocumentElement);
            Movies.Add(movie);
            return movie;
        }

        protected internal override void Tick(float dt)
        {
            Movies.ForEach(m => m.RootWidgets.ForEach(w => w.LateUpdate(dt)));
        }
    }

    public static class UIResourceManager
    {
        public static SpriteData SpriteData { get; private set; } = new SpriteData();

        public static ResourceContext ResourceContext { get; } = new ResourceContext();

        public static ResourceDepot UIResourceDepot { get; } = new ResourceDepot(BasePath.Name);

        internal static void Reset() => SpriteData = new SpriteData();
    }

    public class EngineTexture : ITexture
    {
        public Engine.Texture Texture { get; }

        public EngineTexture(Engine.Texture texture)
        {
            Texture = texture;
        }
    }
}

namespace TaleWorlds.GauntletUI.Data
{
    /// <summary>
    /// Each element named after a Widget class (the stand-in's or a module's) becomes that widget, with the widgets of its
    /// Children below it. An attribute that names a widget property sets it; "@Name" binds it to the view model's property
    /// Name, now and whenever that property changes. Other elements and attributes are passed over.
    /// </summary>
    public class GauntletMovie
    {
        /// <summary>The Widget classes, found once the first movie loads, when the modules are in.</summary>
        private static readonly Lazy<List<Type>> WidgetTypes = new Lazy<List<Type>>(() =>
            AppDomain.CurrentDomain.GetAssemblies().SelectMany(TypesOf).Where(typeof(Widget).IsAssignableFrom).ToList());

        private readonly ViewModel _dataSource;

        public string MovieName { get; }

        public List<Widget> RootWidgets { get; } = new List<Widget>();

        internal GauntletMovie(string movieName, ViewModel dataSource, XmlElement prefab)
        {
            MovieName = movieName;
            _dataSource = dataSource;
            Load(prefab, null);
        }

        private void Load(XmlElement element, Widget parent)
        {
            Type type = WidgetTypes.Value.FirstOrDefault(t => t.Name == element.Name);
            Widget widget = type == null ? null : (Widget)Activator.CreateInstance(type, new UIContext());
            if (widget != null)
            {
                (parent == null ? RootWidgets : parent.Children).Add(widget);
                foreach (XmlAttribute attribute in element.Attributes)
                    Bind(widget, attribute);
            }
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
                Load(child, widget ?? parent);
        }

        private void Bind(Widget widget, XmlAttribute attribute)
        {
            PropertyInfo target = widget.GetType().GetProperty(attribute.Name);
            if (target == null)
                return;
            Action<object> set = value => target.SetValue(widget, Convert.ChangeType(value, target.PropertyType, CultureInfo.InvariantCulture));
            if (!attribute.Value.StartsWith("@"))
            {
                set(attribute.Value);
                return;
            }
            PropertyInfo source = _dataSource.GetType().GetProperty(attribute.Value.Substring(1));
            set(source.GetValue(_dataSource));
            _dataSource.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == source.Name)
                    set(source.GetValue(_dataSource));
            };
        }

        private static IEnumerable<Type> TypesOf(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (Exception)
            {
                return Enumerable.Empty<Type>();
            }
        }
    }
}
