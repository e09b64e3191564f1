// Stand-in for the game's part: starts the game process, which loads the module from its SubModule.xml, then drives the
// game through GameHost on commands read from standard input, one a line (README lists them), printing every message.
using System;
using System.Globalization;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.Engine.Screens;
using TaleWorlds.GauntletUI.Data;
using TaleWorlds.GauntletUI;
using TaleWorlds.InputSystem;
using TaleWorlds.MountAndBlade;
using TaleWorlds.ObjectSystem;

namespace Launcher
{
    /// <summary>
    /// Starts the game process through GameHost, then reads one command a line from standard input
    /// until the input ends or a line reads quit, echoing each line when input is redirected. Run
    /// acts on the first word, and numbers parse with the invariant culture. Any exception prints
    /// as a ? line, and the loop goes on. show prints the agents, the Medicine skill and xp, the
    /// top screen's widget trees and the sprite names. A game still running is ended on exit.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            GameHost.StartProcess();
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (Console.IsInputRedirected)
                    Console.WriteLine("> " + line);
                try
                {
                    if (words.Length > 0)
                        Run(words);
                }
                catch (Exception e)
                {
                    Console.WriteLine("? " + line + ": " + e.Message);
                }
            }
            if (Game.Current != null)
                GameHost.EndGame();
        }

        private static void Run(string[] words)
        {
            Mission mission = Mission.Current;
            switch (words[0])
            {
                case "campaign" when words[1] == "new" || words[1] == "load":
                    GameHost.StartCampaign(words[1] == "new");
                    break;
                case "custom":
                    GameHost.StartCustomBattle();
                    break;
                case "perk":
                    Hero.MainHero.HeroDeveloper.AddPerk(MBObjectManager.Instance.GetObject<PerkObject>(words[1]) ?? throw new ArgumentException("no such perk"));
                    break;
                case "mission":
                    GameHost.OpenMission(words[1]);
                    break;
                case "ally":
                    GameHost.SpawnAlly(Number(words[1]), Number(words[2]));
                    break;
                case "horse":
                    GameHost.SpawnHorse(Number(words[1]), Number(words[2]));
                    break;
                case "ride":
                    GameHost.Ride(mission.MainAgent, mission.Agents[int.Parse(words[1])]);
                    break;
                case "hit":
                    mission.Agents[int.Parse(words[1])].RegisterBlow(new Blow { InflictedDamage = int.Parse(words[2]), AttackType = AgentAttackType.Standard });
                    break;
                case "hold":
                    GameHost.Hold(Key(words[1]), Number(words[2]));
                    break;
                case "press":
                    GameHost.Hold(Key(words[1]));
                    break;
                case "wait":
                    GameHost.Wait(Number(words[1]));
                    break;
                case "show":
                    Show(mission);
                    break;
                case "end":
                    GameHost.EndMission();
                    break;
                default:
                    throw new ArgumentException("unknown command");
            }
        }

        private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

        private static InputKey Key(string word) =>
            Enum.GetNames(typeof(InputKey)).Contains(word) ? (InputKey)Enum.Parse(typeof(InputKey), word) : throw new ArgumentException("no such key");

        private static void Show(Mission mission)
        {
            for (int i = 0; mission != null && i < mission.Agents.Count; i++)
            {
                Agent a = mission.Agents[i];
                Console.WriteLine($"agent {i} {a.Name} {a.Health:0.#}/{a.HealthLimit:0.#} at {a.Position}" + (a.IsActive() ? "" : " dead") +
                    (a.HasMount ? " mount " + mission.Agents.IndexOf(a.MountAgent) : "") + " action " + a.Action);
            }
            if (Hero.MainHero != null)
                Console.WriteLine($"Medicine {Hero.MainHero.GetSkillValue(DefaultSkills.Medicine)} xp {Hero.MainHero.GetSkillXp(DefaultSkills.Medicine):0.#}");
            foreach (GauntletMovie movie in ScreenManager.TopScreen?.Layers.OfType<GauntletLayer>().SelectMany(l => l.Movies) ?? Enumerable.Empty<GauntletMovie>())
            {
                Console.WriteLine("movie " + movie.MovieName);
                movie.RootWidgets.ForEach(w => Show(w, "  "));
            }
            Console.WriteLine("sprites: " + string.Join(", ", UIResourceManager.SpriteData.SpriteNames.Keys));
        }

        private static void Show(Widget widget, string indent)
        {
            string value = widget is TextWidget text ? $" text \"{text.Text}\"" : widget is SliderWidget slider ? $" value {slider.ValueFloat:0.##}/{slider.MaxValueFloat:0.##}" : "";
            Console.WriteLine($"{indent}{widget.GetType().Name}{value} visible {widget.IsVisible} alpha {widget.Brush.GlobalAlphaFactor:0.##}");
            widget.Children.ForEach(c => Show(c, indent + "  "));
        }
    }
}
