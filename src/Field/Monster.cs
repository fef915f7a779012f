/*
 * A monster made from the prefab "Monster/{id}" in Resources. JungleMonster is the jungle or boss
 * kind that BossSpanwer places.
 */
using UnityEngine;

namespace Field
{
    public class Monster : Character
    {
        public static Monster Load(string id)
        {
            return Resources.Load<Monster>($"Monster/{id}");
        }

        public static Monster Generate(string id)
        {
            return Instantiate(Load(id));
        }
    }

    public class JungleMonster : Monster
    {
        public static new JungleMonster Generate(string id)
        {
            return (JungleMonster)Monster.Generate(id);
        }
    }
}
