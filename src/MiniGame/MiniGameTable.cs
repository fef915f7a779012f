/*
 * Asset-wide table of MiniGameData rows edited as an inspector table. GetMiniGameData finds a row
 * by id with Single, which throws when no row or more than one row matches.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Sirenix.OdinInspector;

namespace MiniGame
{
    public class MiniGameTable : SingletonScriptableObject<MiniGameTable>
    {
        [SerializeField] [TableList]
        private List<MiniGameData> datas;

        public static List<MiniGameData> GetDatas()
        {
            return instance.datas;
        }

        public static MiniGameData GetMiniGameData(string id)
        {
            return instance.datas.Single(d => d.id == id);
        }
    }
}
