/*
 * Sprites loaded from Resources by path. A large monster is one whose prefab is scaled up, and its
 * preview is scaled to match.
 */
using UnityEngine;
using Field;

public static class SpriteStorage
{
    public static Sprite LoadSprite(string path)
    {
        return Resources.Load<Sprite>(path);
    }

    public static Sprite GetMonster(string id)
    {
        return LoadSprite($"Sprites/Monster/{id}");
    }

    public static float GetLargeMonsterSize(string id)
    {
        Monster monster = Monster.Load(id);
        return monster == null ? 1 : monster.transform.localScale.x;
    }

    public static Sprite GetFloatingObject(string id)
    {
        return LoadSprite($"Sprites/FloatingObject/{id}");
    }

    public static Sprite GetBeacon()
    {
        return LoadSprite("Sprites/Beacon");
    }

    public static Sprite GetWall()
    {
        return LoadSprite("Sprites/Wall");
    }

    public static Sprite GetSpeechSprite(string id)
    {
        return LoadSprite($"Sprites/Speech/{id}");
    }
}
