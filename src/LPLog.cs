/*
 * The add-on's log: each line is appended with its time to BattleBandage.log in the add-on's module folder.
 */
using System;
using System.IO;
using TaleWorlds.Library;

namespace BattleBandage
{
    public class LPLog
    {
        private static LPLog _instance;

        public static LPLog Instance => _instance ?? (_instance = new LPLog());

        private readonly string LogFilePath = BasePath.Name + "Modules/BattleBandage/BattleBandage.log";

        public void LogInfo(string text)
        {
            File.AppendAllText(LogFilePath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [INFO] " + text + Environment.NewLine);
        }
    }
}
