/*
 * A field object that produces a monster or a pickup at its position when visited. The mark sets
 * its type and id, Initialize preloads the matching resource, and each Visit generates a new
 * instance, stores it for the generic accessors and raises a spawn event. BossSpanwer, in the same
 * file, places a jungle or boss monster picked by the current stage tier.
 */
using System;

using UnityEngine;

using Extension;
using Sirenix.OdinInspector;

namespace Field
{
    public class Spawner : FieldObject
    {
        public enum Type
        {
            None,
            Monster,
            FloatingObject
        }

        public event Action<Monster> OnSpawnMonster;
        public event Action<FloatingObject> OnSpawnFloatingObject;

        [SerializeField]
        string id;
        [SerializeField]
        Type type;

        /// <summary>
        /// Holds the latest Visit result of either kind; callers cast it through the generic
        /// accessors.
        /// </summary>
        object spawned;
        /// <summary>
        /// Kept so a new pickup replaces the previous one instead of piling up.
        /// </summary>
        FloatingObject _spawnedObject;
        bool isVisited;

        public void SetObject(Type type, string id)
        {
            this.type = type;
            this.id = id;
            name = $"Spanwer ({id})";
        }

        public Type GetSpawnType()
        {
            return type;
        }

        public string GetId()
        {
            return id;
        }

        /// <summary>
        /// Preloads the resource for the configured type; a pickup id must parse as a
        /// FloatingObject.Type name.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            if (type == Type.Monster)
            {
                Monster.Load(id);
            }

            if (type == Type.FloatingObject)
            {
                FloatingObject.Load(id.ParseEnum<FloatingObject.Type>());
            }
        }

        /// <summary>
        /// Throws until Visit has run at least once.
        /// </summary>
        public T GetSpanwed<T>()
        {
            if(!isVisited)
            {
                throw new System.Exception("아직 Visit을 호출하지 않음");
            }
            
            return (T)spawned;
        }

        public T Visit<T>()
        {
            Visit();
            return (T)spawned;
        }

        public override void Visit()
        {
            isVisited = true;

            if (type == Type.Monster)
            {
                Monster monster = Monster.Generate(id);
                monster.transform.position = transform.position;
                spawned = monster;
                OnSpawnMonster?.Invoke(monster);
            }

            if (type == Type.FloatingObject)
            {
                // Deactivates the earlier pickup so each spawner keeps at most one live pickup of
                // its own; monsters are not replaced this way.
                if(_spawnedObject != null)
                {
                    _spawnedObject.gameObject.SetActive(false);
                }
                FloatingObject floatingObject = FloatingObject.Generate(id.ParseEnum<FloatingObject.Type>());
                _spawnedObject = floatingObject;
                floatingObject.transform.position = transform.position;
                spawned = floatingObject;
                OnSpawnFloatingObject?.Invoke(floatingObject);
            }
        }

        protected override void SetSkin(Skin skin)
        {
            base.SetSkin(skin);

            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            // Renamed only when an id has been set.
            name = $"{type} Spawner({id})";
        }
    }

    public class BossSpanwer : MonoBehaviour
    {
        [SerializeField]
        SpriteRenderer sr;
        [SerializeField]
        Type type;

        [EnumToggleButtons]
        public enum Type
        {
            Jungle,
            Boss
        }

        JungleMonster boss;
        
        /// <summary>
        /// Reads the tier's pattern to get the id, spawns that monster as a child here and hides
        /// the placeholder sprite.
        /// </summary>
        void Awake()
        {
            Tier tier = StageManager.tier;
            string id;

            switch (type)
            {
                case Type.Boss:
                    id = StageTable.GetTierStagePattern(tier).bossId;
                    break;
                case Type.Jungle:
                    id = StageTable.GetTierStagePattern(tier).jungleId;
                    break;
                default:
                    throw new System.Exception();
            }

            boss = JungleMonster.Generate(id);
            boss.transform.position = transform.position;
            boss.transform.SetParent(transform);
            sr.enabled = false;
        }
    }
}
