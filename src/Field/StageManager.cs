/*
 * The loaded stage: its champion and tier, and the gold and gems earned on it, which start at zero
 * when the stage wakes.
 */
using UnityEngine;

namespace Field
{
    public class StageManager : AdvStaticComponent<StageManager>
    {
        public static ObservableInt gold = new ObservableInt();
        public static int gem;

        public static Champion champion => instance.stageChampion;
        public static Tier tier => instance.stageTier;

        [SerializeField]
        Champion stageChampion;
        [SerializeField]
        Tier stageTier;

        protected override void Initialize()
        {
            base.Initialize();
            gold.value = 0;
            gem = 0;
        }
    }
}
