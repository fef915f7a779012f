/*
 * Per-tier stage patterns: which jungle and boss monsters a stage of that tier places.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Field
{
    public enum Tier
    {
        Bronze,
        Silver,
        Gold
    }

    [Serializable]
    public class StagePattern
    {
        public string jungleId;
        public string bossId;
    }

    public class StageTable : SingletonScriptableObject<StageTable>
    {
        [SerializeField]
        Dictionary<Tier, StagePattern> patterns;

        public static StagePattern GetTierStagePattern(Tier tier)
        {
            return instance.patterns[tier];
        }
    }
}
