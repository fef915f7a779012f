/*
 * A full-screen dark cover that fades in or out over a time. It is made on first use and kept
 * across scene switches.
 */
using UnityEngine;
using DG.Tweening;

public class DarkChange : MonoBehaviour
{
    public static DarkChange instance { get; private set; }

    CanvasGroup cover;

    public static void Change(bool toDark, float time)
    {
        if (instance == null)
        {
            instance = new GameObject("DarkChange").AddComponent<DarkChange>();
            instance.cover = instance.gameObject.AddComponent<CanvasGroup>();
            instance.cover.alpha = 0;
            DontDestroyOnLoad(instance.gameObject);
        }

        instance.cover.DOFade(toDark ? 1 : 0, time).SetUpdate(true);
    }
}
