using DungeonsOfLoot.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DungeonsOfLoot.UI.Options
{
    /// <summary>
    /// The tab buttons above the options pages.
    /// </summary>
    public class TabControl : ManagedObjectBehaviour
    {
        [SerializeField] private Button[] _tabs;

        public override void StartMe(GameObject managers)
        {
        }

        public override void UpdateMe()
        {
        }

        /// <summary>
        /// Puts the selection back on the first tab.
        /// </summary>
        public void Initialize()
        {
            _tabs[0].Select();
        }
    }
}
