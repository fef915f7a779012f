/*
 * Tracks one champion's revives, capped at maxResCount and paid for with gold or by an ad. Gold
 * comes from the stage's earnings first and the remainder from the champion card.
 */
using System;
using UnityEngine;

namespace Field
{
    public class Resurrection
    {
        public readonly int maxResCount;
        private Func<int> resGoldGetter;

        public int resCount { get; private set; }
        public int resGold => resGoldGetter.Invoke();

        public bool canAdRes => AdManager.CanShow() && hasResCount;
        /// <summary>
        /// Affordable when the cost fits within the card's gold and the stage's gold added
        /// together.
        /// </summary>
        public bool canGoldRes => resGold <= card.gold.value + (int)StageManager.gold && hasResCount;
        public bool hasResCount => resCount < maxResCount;

        private ChampionCard card;

        public Resurrection(string championId, int maxResCount, Func<int> resGoldGetter)
        {
            card = Player.instance.GetChampion(championId);
            this.maxResCount = maxResCount;
            this.resGoldGetter = resGoldGetter;
        }

        public void GoldRes()
        {
            if (!canGoldRes)
            {
                Debug.LogError("골드로 부활할 수 없음");
                return;
            }

            // E.g. a cost of 100 with 30 stage gold takes 30 from the stage and 70 from the card.
            int used = Math.Min((int)StageManager.gold, resGold);
            int rest = resGold - used;
            
            StageManager.gold.Minus(used);
            if(rest != 0)
            {
                card.SpendGold(rest);
            }

            Res();
        }

        public void AdRes()
        {
            // Res is passed in as the callback, so the count rises only when the ad manager
            // invokes it.
            AdManager.Show(Res);
        }

        private void Res()
        {
            resCount++;
            StageManager.champion.Resurrection();
        }
    }
}
