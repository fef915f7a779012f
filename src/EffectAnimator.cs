/*
 * A one-shot effect handed out by PoolingSystem. Play takes the effect prefab "Effect/{id}" from
 * Resources and shows it at a position; it goes back to the pool when its time is up.
 */
using System.Collections;
using UnityEngine;

public class EffectAnimator : PoolableObject
{
    [SerializeField]
    float time = 1f;

    public static EffectAnimator Play(string id, Vector3 position)
    {
        return PoolingSystem.GetPooledObject(Resources.Load<EffectAnimator>($"Effect/{id}"), position);
    }

    public override void OnSpawn()
    {
        base.OnSpawn();
        StartCoroutine(Playing());
    }

    IEnumerator Playing()
    {
        yield return new WaitForSeconds(time);
        gameObject.SetActive(false);
    }
}
