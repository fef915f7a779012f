/*
 * One row of MiniGameTable: a game's id, name and description.
 */
using System;

namespace MiniGame
{
    [Serializable]
    public class MiniGameData
    {
        public string id;
        public string name;
        public string content;
    }
}
