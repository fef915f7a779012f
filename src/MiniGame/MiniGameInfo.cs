/*
 * The player's record of one mini game; its name and description come from MiniGameTable.
 */
using System;

namespace MiniGame
{
    [Serializable]
    public class MiniGameInfo
    {
        public string id;
        public int highScore;
        public bool isActived;

        public string name => MiniGameTable.GetMiniGameData(id).name;
        public string content => MiniGameTable.GetMiniGameData(id).content;
    }
}
