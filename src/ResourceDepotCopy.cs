/*
 * Collects the add-on's interface images: every .png below each added location, as a full path with '/' between
 * its parts, lands in UIlists.
 */
using System.Collections.Generic;
using System.IO;

namespace BattleBandage
{
    public class ResourceDepotCopy
    {
        private readonly string _basePath;

        private readonly List<string> _locations = new List<string>();

        public List<string> UIlists = new List<string>();

        public ResourceDepotCopy(string basePath)
        {
            _basePath = basePath;
        }

        /// <summary>
        /// A folder relative to the base path.
        /// </summary>
        public void AddLocation(string location)
        {
            _locations.Add(location);
        }

        public void CollectResources()
        {
            UIlists.Clear();
            foreach (string location in _locations)
            {
                foreach (string file in Directory.GetFiles(Path.GetFullPath(_basePath + location), "*.png", SearchOption.AllDirectories))
                {
                    UIlists.Add(file.Replace('\\', '/'));
                }
            }
        }
    }
}
