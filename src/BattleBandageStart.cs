/*
 * Module entry point that hooks the game's lifecycle and writes each stage to LPLog. The first
 * time a game starts, it registers the add-on's interface images as sprites. It adds
 * BattleCureBehavior to campaign games and prepares the added skill during a campaign's DoLoading.
 * LoadSkill reads IsNew, which OnCampaignStart sets and OnGameEnd clears, to tell a fresh campaign
 * from a loaded save. For a loaded save it reseeds every hero's Medicine skill.
 */
using System.IO;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.GauntletUI.Data;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.Diamond;
using TaleWorlds.ObjectSystem;
using TaleWorlds.TwoDimension;
using Texture = TaleWorlds.Engine.Texture;
namespace BattleBandage
{
    public class BattleBandageStart : MBSubModuleBase
    {
        /// <summary>
        /// 战场行动的图片
        /// </summary>
        public string LocationSpritePath = "Modules\\BattleBandage\\GUI\\GauntletUI\\SpritePart";

        public BattleNewSkill NewSkill;
        /// <summary>
        /// Set by OnCampaignStart and cleared by OnGameEnd. While it is false, LoadSkill treats the
        /// game as a loaded save.
        /// </summary>
        public bool IsNew;

        /// <summary>
        /// Guards sprite registration so that repeated game starts in one session do not add the
        /// same sprite names again.
        /// </summary>
        private bool IsLoad = false;

        protected override void OnSubModuleLoad()
        {
            LPLog.Instance.LogInfo("OnSubModuleLoad");
            base.OnSubModuleLoad();
        }
        // CampaignGameStarter 游戏任务开始的时候
        protected override void OnGameStart(Game game, IGameStarter gameStarterObject)
        {
            // Sprites are registered before the base start-up runs and before the campaign
            // behavior is added.
            if (!IsLoad)
                loadPicture_SpritePart();
            base.OnGameStart(game, gameStarterObject);
            // Only campaign games get the bandage behavior; other game types skip it.
            if (gameStarterObject is CampaignGameStarter cgs)
            {
                cgs.AddBehavior(new BattleCureBehavior());
            }
            LPLog.Instance.LogInfo("OnGameStart");
        }
        // OnLoad之后触发 底层加载模块
        public override void BeginGameStart(Game game)
        {
            LPLog.Instance.LogInfo("BeginGameStart");
        }
        protected override void OnBeforeInitialModuleScreenSetAsRoot()
        {
            LPLog.Instance.LogInfo("OnBeforeInitialModuleScreenSetAsRoot");
        }

        protected override void OnApplicationTick(float dt)
        {
        }
        public override void OnGameLoaded(Game game, object initializerObject)
        {
            LPLog.Instance.LogInfo("OnGameLoaded");
        }

        public override void OnNewGameCreated(Game game, object initializerObject)
        {
            LPLog.Instance.LogInfo("OnNewGameCreated");
        }
        public override void OnCampaignStart(Game game, object starterObject)
        {
            IsNew = true;
            LPLog.Instance.LogInfo("OnCampaignStart");
        }
        public override void OnMultiplayerGameStart(Game game, object starterObject)
        {
            LPLog.Instance.LogInfo("OnMultiplayerGameStart");
        }
        public override void OnGameInitializationFinished(Game game)
        {
            LPLog.Instance.LogInfo("OnGameInitializationFinished");
        }
        //DoLoading执行结束后绘制Launcher界面 加载所有模块已经不触发任何事件
        public override bool DoLoading(Game game)
        {
            LPLog.Instance.LogInfo("DoLoading");
            // Returning true reports that loading finished in this single call. Only a campaign has
            // the perk list and heroes that LoadSkill works on.
            if (Campaign.Current != null)
                LoadSkill(game);
            return true;
        }
        public void LoadSkill(Game game)
        {
            NewSkill = new BattleNewSkill(game);

            // Rebuilds the campaign's perk list from every PerkObject the object manager holds at
            // this point, after BattleNewSkill has been constructed.
            Campaign.Current.PerkList = MBObjectManager.Instance.GetObjectTypeList<PerkObject>();

            if (!IsNew)
            {
                // For a loaded save, each hero's current Medicine value is written back through
                // HeroDeveloper as its initial Medicine level.
                foreach (Hero hero in Hero.All)
                {
                    hero.HeroDeveloper.SetInitialSkillLevel(DefaultSkills.Medicine, hero.GetSkillValue(DefaultSkills.Medicine));
                }
            }
            LPLog.Instance.LogInfo("初始化技能完毕");
        }


        public override void OnGameEnd(Game game)
        {
            IsNew = false;
            LPLog.Instance.LogInfo("OnGameEnd");
        }
        public override void OnMissionBehaviourInitialize(Mission mission)
        {
            LPLog.Instance.LogInfo("OnMissionBehaviourInitialize");
        }
        private void LoadSprite()
        {


            ResourceDepotLocation item = new ResourceDepotLocation(LocationSpritePath, Path.GetFullPath(BasePath.Name + LocationSpritePath));
            ResourceDepot resourceDepot = new ResourceDepot(BasePath.Name);
        }

        /// <summary>
        /// Each image that ResourceDepotCopy collects from the add-on's SpritePart folder becomes
        /// its own sprite category. That category holds one sheet the size of the texture and one
        /// sprite of the same name that covers the whole sheet.
        /// </summary>
        private void loadPicture_SpritePart()
        {
            IsLoad = true;
            // BasePath.Name为：系统盘：//XXX//mount and blade2_bannerlord//XXX(大战略)//bin//Win64_Shipping_Client//
            ResourceDepotCopy rdc = new ResourceDepotCopy(BasePath.Name);
            rdc.AddLocation("Modules/BattleBandage/GUI/GauntletUI/SpritePart/");
            rdc.CollectResources();
            //添加图片
            SpriteData spriteData = UIResourceManager.SpriteData;
            foreach (string path in rdc.UIlists)
            {
                // The path is split on slashes. The last piece is the file name, and the rest,
                // rejoined with a trailing slash, is the folder handed to the texture loader.
                var pathParts = path.Split('/');
                var name = pathParts[pathParts.Length - 1];
                string spriteFile = "";
                for (int i = 0; i < pathParts.Length - 1; i++)
                {
                    spriteFile += pathParts[i] + "/";
                }
                Texture texture = Texture.LoadTextureFromPath(name, spriteFile);


                string categoryName = "";

                // Category name examples: .../SpritePart/SPPerks/heal.png gives SPPerks\heal,
                // .../SpritePart/Icons/heal.png gives Icons_heal, and .../SpritePart/heal.png
                // gives heal. Every dot-separated piece except the extension is joined with
                // nothing between, so my.heal.png yields myheal. Names must differ across images,
                // because each one is added as a new key.
                if (pathParts[pathParts.Length - 2] == "SPPerks")
                {
                    categoryName += pathParts[pathParts.Length - 2] + "\\";
                }
                else if (pathParts[pathParts.Length - 2] != "SpritePart")
                {
                    categoryName += pathParts[pathParts.Length - 2] + "_";
                }
                string[] nameParts = name.Split('.');
                for (int i = 0; i < nameParts.Length - 1; i++)
                {
                    categoryName += nameParts[i];
                }
                SpriteCategory category = new SpriteCategory(categoryName, spriteData, 1);
                category.SheetSizes = new Vec2i[] { new Vec2i(texture.Width, texture.Height) };
                spriteData.SpriteCategories.Add(categoryName, category);
                // SheetID 1 points at the single sheet, which is read back below at index SheetID
                // - 1, that is 0.
                SpritePart spritePart = new SpritePart(categoryName, category, texture.Width, texture.Height)
                {
                    SheetID = 1,
                    SheetX = 0,
                    SheetY = 0
                };
                spritePart.UpdateInitValues();
                SpriteGeneric sprite = new SpriteGeneric(categoryName, spritePart);
                spriteData.SpriteNames.Add(sprite.Name, sprite);
                // After the category loads its sheets, slot 0 is overwritten with the texture read
                // from the file, so the sprite draws that image.
                category.Load(UIResourceManager.ResourceContext, UIResourceManager.UIResourceDepot);
                spriteData.SpriteCategories[categoryName].SpriteSheets[spritePart.SheetID - 1] = new
                    TaleWorlds.TwoDimension.Texture(new EngineTexture(texture));
            }
        }


        private void LoadBandageItem() 
        {
            //物品创建
            ItemData itemData = new ItemData();
            itemData.TypeId = "battle_bandage";
        }
    }


}
