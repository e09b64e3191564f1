// Stand-in for the game's TaleWorlds.CampaignSystem: only what the add-on calls, plus what the host reads.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem
{
    /// <summary>The world of a campaign: the main hero and one companion, each with a Medicine skill.</summary>
    public class Campaign
    {
        public static Campaign Current { get; internal set; }

        public MobileParty MainParty { get; } = new MobileParty();

        public List<PerkObject> PerkList { get; set; } = new List<PerkObject>();

        public GameModels Models { get; } = new GameModels();

        internal readonly List<Hero> Heroes = new List<Hero> { new Hero("Player", 5, 1, 20), new Hero("Companion", 3, 2, 40) };

        internal Campaign()
        {
            CampaignEvents.Reset();
        }
    }

    public class MobileParty
    {
    }

    public interface IDataStore
    {
    }

    public abstract class CampaignBehaviorBase
    {
        public abstract void RegisterEvents();

        public abstract void SyncData(IDataStore dataStore);
    }

    public class CampaignGameStarter : IGameStarter
    {
        public List<CampaignBehaviorBase> CampaignBehaviors { get; } = new List<CampaignBehaviorBase>();

        public void AddBehavior(CampaignBehaviorBase behavior)
        {
            CampaignBehaviors.Add(behavior);
        }
    }

    public class MbEvent<T>
    {
        private readonly List<Action<T>> _listeners = new List<Action<T>>();

        /// <summary>
        /// The owner is dropped here, while the game's event keeps it alongside the listener.
        /// </summary>
        public void AddNonSerializedListener(object owner, Action<T> action) => _listeners.Add(action);

        internal void Invoke(T arg) => _listeners.ToList().ForEach(l => l(arg));
    }

    public class MbEvent<T1, T2>
    {
        private readonly List<Action<T1, T2>> _listeners = new List<Action<T1, T2>>();

        public void AddNonSerializedListener(object owner, Action<T1, T2> action) => _listeners.Add(action);

        internal void Invoke(T1 arg1, T2 arg2) => _listeners.ToList().ForEach(l => l(arg1, arg2));
    }

    public static class CampaignEvents
    {
        public static MbEvent<IMission> OnMissionStartedEvent { get; private set; }

        public static MbEvent<Hero, PerkObject> PerkOpenedEvent { get; private set; }

        static CampaignEvents() => Reset();

        internal static void Reset()
        {
            OnMissionStartedEvent = new MbEvent<IMission>();
            PerkOpenedEvent = new MbEvent<Hero, PerkObject>();
        }
    }

    public class CharacterObject : BasicCharacterObject
    {
        public static CharacterObject PlayerCharacter => Hero.MainHero?.CharacterObject;

        public CharacterObject(string stringId) : base(stringId)
        {
        }
    }

    public class Hero
    {
        public static Hero MainHero => Campaign.Current?.Heroes[0];

        public static IEnumerable<Hero> All => Campaign.Current.Heroes;

        public string Name { get; }

        /// <summary>
        /// Always 1 in this stub, whereas the game's hero level rises as the hero gains experience.
        /// </summary>
        public int Level => 1;

        public CharacterObject CharacterObject { get; }

        public HeroDeveloper HeroDeveloper { get; }

        internal readonly HashSet<PerkObject> Perks = new HashSet<PerkObject>();
        internal readonly Dictionary<SkillObject, int> Skills = new Dictionary<SkillObject, int>();
        private readonly Dictionary<SkillObject, float> _skillXp = new Dictionary<SkillObject, float>();
        private readonly int _attributes;

        internal Hero(string name, int attributes, int focus, int medicine)
        {
            Name = name;
            CharacterObject = new CharacterObject(name);
            HeroDeveloper = new HeroDeveloper(this, focus);
            _attributes = attributes;
            Skills[DefaultSkills.Medicine] = medicine;
        }

        public bool GetPerkValue(PerkObject perk) => Perks.Contains(perk);

        public int GetSkillValue(SkillObject skill) => Skills.TryGetValue(skill, out int value) ? value : 0;

        public float GetSkillXp(SkillObject skill) => _skillXp.TryGetValue(skill, out float xp) ? xp : 0f;

        /// <summary>
        /// This stub only adds up the xp. The game's hero also raises the skill level once enough
        /// xp has built up, but here GetSkillValue stays where it was set.
        /// </summary>
        public void AddSkillXp(SkillObject skill, float xp)
        {
            _skillXp[skill] = GetSkillXp(skill) + xp;
        }

        /// <summary>
        /// The attribute argument is ignored here, so every attribute gives the same value. The
        /// game keeps one value per attribute.
        /// </summary>
        public int GetAttributeValue(CharacterAttributesEnum attribute) => _attributes;
    }

    public class HeroDeveloper
    {
        private readonly Hero _hero;
        private readonly int _focus;

        internal HeroDeveloper(Hero hero, int focus)
        {
            _hero = hero;
            _focus = focus;
        }

        public void SetInitialSkillLevel(SkillObject skill, int value)
        {
            _hero.Skills[skill] = value;
        }

        /// <summary>
        /// The skill argument is ignored here, so each skill reports the same focus, unlike the
        /// game, which keeps focus per skill.
        /// </summary>
        public int GetFocus(SkillObject skill) => _focus;

        /// <summary>The hero takes a perk: it counts from now on and PerkOpenedEvent fires.</summary>
        public void AddPerk(PerkObject perk)
        {
            _hero.Perks.Add(perk);
            CampaignEvents.PerkOpenedEvent.Invoke(_hero, perk);
        }
    }

    public class CharacterAttribute
    {
        public TextObject Name { get; set; }
    }

    public static class CharacterAttributes
    {
        public static CharacterAttribute GetCharacterAttribute(CharacterAttributesEnum attribute) =>
            new CharacterAttribute { Name = new TextObject(attribute.ToString()) };
    }

    public class GameModels
    {
        public CharacterDevelopmentModel CharacterDevelopmentModel { get; } = new CharacterDevelopmentModel();
    }

    public class CharacterDevelopmentModel
    {
        /// <summary>Grows with the attribute and the focus, shrinks as the skill rises.</summary>
        public float CalculateLearningRate(int attributeValue, int focusValue, int skillValue, int characterLevel, TextObject attributeName) =>
            Math.Max(0f, (1f + attributeValue + focusValue) * (1f - skillValue / 300f));
    }

    public static class SkillEffect
    {
        public enum PerkRole
        {
            None,
            Personal,
            PartyMember
        }

        public enum EffectIncrementType
        {
            AddValue,
            AddFactor
        }
    }

    public class PerkObject : MBObjectBase
    {
        public TextObject Name { get; private set; }

        public SkillObject Skill { get; private set; }

        public int RequiredSkillValue { get; private set; }

        public float PrimaryBonus { get; private set; }

        public PerkObject(string stringId) : base(stringId)
        {
        }

        /// <summary>
        /// Only the name, skill, required value and primary bonus are kept here. The description,
        /// alternative perk, roles, secondary bonus and increment type are dropped, all of which
        /// the game's perk stores.
        /// </summary>
        public void Initialize(string name, string description, SkillObject skill, int requiredSkillValue, PerkObject alternativePerk,
            SkillEffect.PerkRole primaryRole, float primaryBonus, SkillEffect.PerkRole secondaryRole, float secondaryBonus,
            SkillEffect.EffectIncrementType incrementType = SkillEffect.EffectIncrementType.AddValue)
        {
            Name = new TextObject(name);
            Skill = skill;
            RequiredSkillValue = requiredSkillValue;
            PrimaryBonus = primaryBonus;
        }
    }
}
