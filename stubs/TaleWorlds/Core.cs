// Stand-in for the game's TaleWorlds.Localization, TaleWorlds.Core and TaleWorlds.ObjectSystem: only what the add-on calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TaleWorlds.Library;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.Localization
{
    public class TextObject
    {
        private readonly string _text;
        private readonly Dictionary<string, string> _variables = new Dictionary<string, string>();

        public TextObject(string text)
        {
            _text = text;
        }

        public void SetTextVariable(string tag, int value)
        {
            _variables[tag] = value.ToString();
        }

        /// <summary>Drops a leading {=id} marker and fills each {NAME} that was set.</summary>
        public override string ToString()
        {
            string text = Regex.Replace(_text, @"^\{=[^}]*\}", "");
            return _variables.Aggregate(text, (s, v) => s.Replace("{" + v.Key + "}", v.Value));
        }
    }
}

namespace TaleWorlds.ObjectSystem
{
    public class MBObjectBase
    {
        public string StringId { get; }

        public MBObjectBase(string stringId)
        {
            StringId = stringId;
        }
    }

    public class MBObjectManager
    {
        public static MBObjectManager Instance { get; internal set; } = new MBObjectManager();

        private readonly List<MBObjectBase> _objects = new List<MBObjectBase>();

        /// <summary>Returns the registered object of that type and id, registering obj when there is none.</summary>
        public T RegisterPresumedObject<T>(T obj) where T : MBObjectBase
        {
            T registered = GetObject<T>(obj.StringId);
            if (registered != null)
                return registered;
            _objects.Add(obj);
            return obj;
        }

        public List<T> GetObjectTypeList<T>() where T : MBObjectBase => _objects.OfType<T>().ToList();

        public T GetObject<T>(string id) where T : MBObjectBase => _objects.OfType<T>().FirstOrDefault(o => o.StringId == id);
    }
}

namespace TaleWorlds.Core
{
    public class Game
    {
        public static Game Current { get; internal set; }

        public MBObjectManager ObjectManager => MBObjectManager.Instance;
    }

    public interface IGameStarter
    {
    }

    public interface IMission
    {
    }

    public enum CharacterAttributesEnum
    {
        Vigor,
        Control,
        Endurance,
        Cunning,
        Social,
        Intelligence
    }

    public class SkillObject : MBObjectBase
    {
        public CharacterAttributesEnum CharacterAttributeEnum { get; set; }

        public SkillObject(string stringId) : base(stringId)
        {
        }
    }

    public static class DefaultSkills
    {
        public static SkillObject Medicine { get; } = new SkillObject("Medicine") { CharacterAttributeEnum = CharacterAttributesEnum.Intelligence };
    }

    public class BasicCharacterObject : MBObjectBase
    {
        public BasicCharacterObject(string stringId) : base(stringId)
        {
        }
    }

    public enum AgentAttackType
    {
        Standard
    }

    public struct Blow
    {
        public int InflictedDamage;
        public AgentAttackType AttackType;
    }

    public enum AgentState
    {
        Active,
        Killed
    }

    public struct KillingBlow
    {
    }

    public static class SkinVoiceManager
    {
        public enum VoiceType
        {
            Mount
        }

        public enum CombatVoiceNetworkPredictionType
        {
            NoPrediction
        }
    }

    public class Timer
    {
        private float _startTime;
        private readonly float _duration;
        private readonly bool _autoReset;

        public Timer(float gameTime, float duration, bool autoReset = true)
        {
            _startTime = gameTime;
            _duration = duration;
            _autoReset = autoReset;
        }

        /// <summary>True once the duration has passed since the start, which then restarts when autoReset.</summary>
        public bool Check(float gameTime)
        {
            if (gameTime - _startTime < _duration)
                return false;
            if (_autoReset)
                _startTime = gameTime;
            return true;
        }
    }

    public class InformationMessage
    {
        public string Information { get; }

        /// <summary>
        /// The color is ignored in this stub, while the game's message keeps it for display.
        /// </summary>
        public InformationMessage(string information, Color color = default(Color))
        {
            Information = information;
        }
    }

    public static class InformationManager
    {
        public static void DisplayMessage(InformationMessage message)
        {
            // Written to standard output here, instead of to the game's on-screen message log.
            Console.WriteLine(message.Information);
        }
    }
}
