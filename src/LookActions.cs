/*
 * Debug tool that steps the player agent through every action name listed in the Native module's
 * action set file and plays the chosen one. The constructor loads the names once. The owner must
 * then call Update every frame with the frame time. Update reads the Left and Right arrow keys and
 * moves currentActionIndex, and ChangeAction shows the index and name on screen and plays that
 * action.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace BattleBandage
{
    public class LookActions
    {
        /// <summary>
        /// Built from BasePath.Name with backslashes, so the file is looked for in the Native
        /// module's ModuleData folder under the game install.
        /// </summary>
        private string ActionFilePath = BasePath.Name + "\\Modules\\Native\\ModuleData\\action_sets.xml";
        public LookActions(Agent ag, Mission m) 
        {
            PlayerAgent = ag;
            mission = m;
            // The names must be loaded before the first Update, since every key path indexes
            // actionList.
            LoadActionFile();
        }


        /// <summary>
        /// A tap of either arrow plays the neighbouring action at once through the IsKeyPressed
        /// checks. Holding either arrow for more than MaxTime seconds moves the index by one on
        /// every frame and only prints it. On release, the IsControl flag makes ChangeAction step
        /// once more and play that action.
        /// </summary>
        public void Update(float dt) 
        {
            if (mission.InputManager.IsKeyDown(InputKey.Right))
            {
                nowTime += dt;
                if (nowTime > MaxTime)
                {
                    IsControl = true;
                    currentActionIndex++;
                    if (currentActionIndex >= actionList.Count) currentActionIndex = 0;
                    BattleCureBehavior.DisplayMessage(currentActionIndex + " action -> " + actionList[currentActionIndex]);
                }
            }
            if (mission.InputManager.IsKeyReleased(InputKey.Right))
            {
                // Resetting the hold timer on release makes every new hold count from zero.
                nowTime = 0;
                if (IsControl) ChangeAction(true);
                IsControl = false;
            }

            if (mission.InputManager.IsKeyDown(InputKey.Left))
            {
                nowTime += dt;
                if (nowTime > MaxTime)
                {
                    IsControl = true;
                    currentActionIndex--;
                    if (currentActionIndex < 0) currentActionIndex = actionList.Count - 1;
                    BattleCureBehavior.DisplayMessage(currentActionIndex + " action -> " + actionList[currentActionIndex]);
                }
            }
            if (mission.InputManager.IsKeyReleased(InputKey.Left))
            {
                nowTime = 0;
                if (IsControl) ChangeAction(false);
                IsControl = false;
            }
            if (mission.InputManager.IsKeyPressed(InputKey.Right))
            {
                ChangeAction(true);
            }
            if (mission.InputManager.IsKeyPressed(InputKey.Left))
            {
                ChangeAction(false);
            }
        }
        /// <summary>
        /// Takes the first action_set element under /base/action_sets. For each direct child named
        /// action, it keeps the value of the first attribute in document order. Other child nodes
        /// are skipped.
        /// </summary>
        private void LoadActionFile()
        {
            XmlDocument xml = new XmlDocument();
            xml.Load(ActionFilePath);
            XmlNode root = xml.SelectSingleNode("/base/action_sets/action_set");
            XmlNodeList actionSetNodeList = root.ChildNodes;
            BattleCureBehavior.DisplayMessage("nodelist:" + actionSetNodeList.Count);
            foreach (XmlNode a in actionSetNodeList)
            {
                if (a.Name=="action")
                {
                    actionList.Add(a.Attributes[0].Value);

                }
            }
            BattleCureBehavior.DisplayMessage("Load Actions:"+actionList.Count);
        }
        /// <summary>
        /// Example with 5 loaded names: from index 4, next gives 5, which wraps to 0; from index 0,
        /// previous gives -1, which wraps to 4. The wrap and the lookup need a non-empty list. The
        /// chosen name is turned into an action index and played on channel 0 of the player agent.
        /// </summary>
        public void ChangeAction(bool next)
        {
            currentActionIndex += next ? 1 : -1;
            if (currentActionIndex >= actionList.Count) currentActionIndex = 0;
            if (currentActionIndex < 0) currentActionIndex = actionList.Count-1;
            BattleCureBehavior.DisplayMessage(currentActionIndex + " action -> " + actionList[currentActionIndex]);
            PlayerAgent.SetActionChannel(0, ActionIndexCache.Create(actionList[currentActionIndex]), true, 0UL, 0.0f, 1f, -0.2f, 0.4f, 0.0f, false, -0.2f, 0, true);
        }
        public class Actionset
        {

            public string id;
            public string skeleton;
            public string movement_system;
        }
        /// <summary>
        /// Hold threshold in seconds. It is compared with nowTime, which adds up the frame times
        /// passed to Update while a key is held.
        /// </summary>
        float MaxTime = 1;

        private Agent PlayerAgent;
        private Mission mission;
        private float nowTime = 0;
        private bool IsControl = false;

        private List<string> actionList = new List<string>();

        private int currentActionIndex =0;
    }
}
