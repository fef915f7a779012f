/*
 * A pickup that comes from a pool, switches itself off after staying off screen, and when it
 * touches the champion plays a sound, grants a coin, gem or heal, then deactivates. Load registers
 * the table prefab with the pool, and Generate takes an instance from it.
 */
using System;
using UnityEngine;

using Sirenix.OdinInspector;

namespace Field
{
    public class FloatingObject : SerializedMonoBehaviour
    {
        public enum Type
        {
            None,
            Coin,
            Gem,
            Potion
        }

        [SerializeField]
        Type type;

        [SerializeField, ShowIf("type", Type.Potion, true)]
        float value;

        SpriteRenderer _sr;

        SpriteRenderer sr
        {
            get
            {
                if(_sr == null)
                {
                    _sr = GetComponentInChildren<SpriteRenderer>();
                }

                return _sr;
            }
        }

        /// <summary>
        /// Coins get a larger starting pool of 50; other types start with 10.
        /// </summary>
        public static FloatingObject Load(Type type)
        {
            FloatingObject prefab = FieldObjectTable.GetFloatingObject(type);
            int preSpawnCount = 10;
            if(type == Type.Coin)
            {
                preSpawnCount = 50;
            }
            GameObjectPoolingSystem.TryAddPrefab(prefab, preSpawnCount);
            return prefab;
        }

        public static FloatingObject Generate(Type type)
        {
            FloatingObject prefab = Load(type);
            return GameObjectPoolingSystem.GetPooledObject<FloatingObject>(prefab);
        }

        /// <summary>
        /// The object deactivates once it has stayed invisible for longer than invisibleLimit
        /// seconds.
        /// </summary>
        bool isVisible;
        float invisibleTime;
        float invisibleLimit = 5f;

        [SerializeField]
        AudioClip sound;

        private void OnBecameVisible()
        {
            isVisible = true;
        }

        private void OnBecameInvisible()
        {
            isVisible = false;
            invisibleTime = Time.time;
        }

        private void Update()
        {
            // E.g. hidden at t=12 with the 5 s limit, it deactivates on the first frame after
            // t=17.
            if(!isVisible && invisibleTime + invisibleLimit < Time.time)
            {
                gameObject.SetActive(false);
            }
        }

        private void OnEnable()
        {
            // Reset on enable so a reused pooled object doesn't bring an old invisible time into
            // Update.
            isVisible = true;
            // Position-based order: (1.5, 2) gives 15000 + 200 = 15200, so pickups further right
            // draw on top.
            sr.sortingOrder = (int)(transform.position.x * 10000 + transform.position.y * 100);
        }

        protected virtual void Active(Champion champion)
        {
            if (type == Type.Coin)
            {
                champion.AcquireCoin();
            }
            if (type == Type.Gem)
            {
                champion.AcquireGem();
            }
            if(type == Type.Potion)
            {
                // Heals a truncated fraction of max HP; maxHp 200 and value 0.25 heal 50.
                champion.Heal((int)((int)champion.maxHp * value));
            }
        }

        public event Action OnAcquired;

        /// <summary>
        /// Listeners run before the effect plays and the object is deactivated.
        /// </summary>
        public void Acquired()
        {
            OnAcquired?.Invoke();

            EffectAnimator.Play("get", transform.position);
            this.gameObject.SetActive(false);
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            // Only colliders tagged Champion collect the pickup.
            if (collision.tag != "Champion") return;
            Champion champ = collision.GetComponentInParent<Champion>();

            if(sound != null)
            {
                AudioManager.PlaySound(sound);
            }

            Active(champ);
            Acquired();
        }
    }
}
