/*
 * The player's saved data: one card per champion, each holding that champion's gold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Field
{
    /// <summary>
    /// Saved player data reached through a static asset, holding one card per champion.
    /// </summary>
    public class Player : SingletonScriptableObject<Player>
    {
        [SerializeField]
        List<ChampionCard> champions;

        /// <summary>
        /// Single throws when no card, or more than one card, has the id.
        /// </summary>
        public ChampionCard GetChampion(string championId)
        {
            return champions.Single(card => card.id == championId);
        }
    }

    [Serializable]
    public class ChampionCard
    {
        public string id;
        /// <summary>
        /// Starts as its own ObservableInt, so a new card has a gold value.
        /// </summary>
        public ObservableInt gold = new ObservableInt();

        /// <summary>
        /// Passes the amount straight to gold.Minus.
        /// </summary>
        public void SpendGold(int amount)
        {
            gold.Minus(amount);
        }
    }
}
