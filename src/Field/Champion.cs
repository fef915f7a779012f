/*
 * The player's character on the stage: collects coins and gems for the stage, heals up to its
 * maximum, and comes back at full health when revived.
 */
using System;

namespace Field
{
    public class Champion : Character
    {
        public float maxHp;
        public float hp;

        public void AcquireCoin()
        {
            StageManager.gold.value++;
        }

        public void AcquireGem()
        {
            StageManager.gem++;
        }

        public void Heal(int amount)
        {
            hp = Math.Min(maxHp, hp + amount);
        }

        public void Resurrection()
        {
            hp = maxHp;
        }
    }
}
