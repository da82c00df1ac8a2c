using System;
using UnityEngine;

namespace DungeonsOfLoot.Entities.General
{
    /// <summary>
    /// A struct that stores marketing data
    /// </summary>
    [Serializable]
    public struct MarketingData
    {
        #region Public Fields

        /// <summary>
        /// Should we show it
        /// </summary>
        public bool ShowMarketingScreen;

        /// <summary>
        /// What text should we show
        /// </summary>
        public string MarketingText;

        #endregion
    }
}
