/*
 * Base of the champion and the monsters.
 */
using Sirenix.OdinInspector;

namespace Field
{
    public class Character : SerializedMonoBehaviour
    {
    }
}
