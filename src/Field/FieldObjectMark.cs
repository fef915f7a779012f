/*
 * Turns a placed level marker into a real field object. While editing, the type and id pick a
 * preview sprite, sorting layer and scale from the current skin or from sprite storage. Submit
 * then hides that preview, instantiates the matching prefab from FieldObjectTable as a child at
 * the marker's spot, passes the id on, and raises OnSubmit. Listeners added through
 * AddCharacterSpawnEvent reach the spawner whether they are added before or after Submit.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using Sirenix.OdinInspector;

namespace Field
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class FieldObjectMark : SerializedMonoBehaviour
    {
        /// <summary>
        /// Raised at the end of Submit with the new instance, after submitted has been set.
        /// </summary>
        public event Action<FieldObject> OnSubmit;

        SpriteRenderer _sr;
        /// <summary>
        /// Fetched on first use and cached; RequireComponent keeps a SpriteRenderer on this object.
        /// </summary>
        SpriteRenderer sr
        {
            get
            {
                if (_sr == null)
                {
                    _sr = GetComponent<SpriteRenderer>();
                }

                return _sr;
            }
        }

        /// <summary>
        /// Instance created by the latest Submit; null until Submit runs.
        /// </summary>
        public FieldObject submitted { get; private set; }

        /// <summary>
        /// Editing type or id in the inspector refreshes the preview at once.
        /// </summary>
        [SerializeField, OnValueChanged("UpdateSkin")]
        Type type;
        [SerializeField, FormerlySerializedAs("mark"), OnValueChanged("UpdateSkin")]
        string id;

        /// <summary>
        /// Used as the GameObject name; e.g. type Monster with id slime gives "Monster_slime".
        /// </summary>
        string mark => string.Format("{0}_{1}", type, id);

        Skin skin;

        public Type GetMarkType()
        {
            return type;
        }

        public string GetId()
        {
            return id;
        }

        /// <summary>
        /// Turns the renderer back on, since Submit turns it off, so the preview shows again after
        /// a Submit.
        /// </summary>
        public void Mark(Type type, string id)
        {
            this.type = type;
            this.id = id;
            this.sr.enabled = true;
            this.UpdateSkin();
        }

        void Awake()
        {
            Skin.AddEvent(SetSkin);
        }

        void OnDestroy()
        {
            Skin.RemoveEvent(SetSkin);
        }

        void SetSkin(Skin skin)
        {
            this.skin = skin;
            this.UpdateSkin();
        }

        /// <summary>
        /// Only monster marks take character listeners. The OnSubmit handler covers a later Submit
        /// and the direct add covers a spawner already submitted; once the handler is in place,
        /// every further Submit attaches the listener to the new spawner too.
        /// </summary>
        public void AddCharacterSpawnEvent(Action<Character> act)
        {
            if (type != Type.Monster) return;

            OnSubmit += submitted =>
            {
                (submitted as Spawner)?.OnSpawnMonster += act;
            };
            if (this.submitted != null)
            {
                (this.submitted as Spawner)?.OnSpawnMonster += act;
            }
        }

        void UpdateSkin()
        {
            // A Beacon needs no id; every other type needs one before a sprite can be looked up.
            if (string.IsNullOrEmpty(id) && type != Type.Beacon) return;
            // Falls back to the table's default skin when none has been set.
            skin = skin ?? FieldObjectTable.GetDefaultSkin();

            Sprite sprite = null;
            // Reset on every refresh so only the Monster case ends up flipped.
            sr.flipX = false;
            switch(type)
            {
                case Type.Cell_Back:
                    sr.sortingLayerName = "Platform Set";
                    sr.sortingOrder = -1;
                    sprite = skin.GetCellSprite(Cell.Type.Back, id);
                    break;
                case Type.Cell_Front:
                    sr.sortingLayerName = "Platform Set";
                    sr.sortingOrder = 0;
                    sprite = skin.GetCellSprite(Cell.Type.Front, id);
                    break;
                case Type.Monster:
                    sr.sortingLayerName = "Character";
                    sr.flipX = true;
                    sprite = SpriteStorage.GetMonster(id);
                    transform.localScale = Vector3.one * SpriteStorage.GetLargeMonsterSize(id);
                    break;
                case Type.FloatingObject:
                    sr.sortingLayerName = "Character";
                    // Sorts by position so objects further right draw above; e.g. (2.5, 1.0) gives
                    // 2500 + 100 = 2600.
                    sr.sortingOrder = (int)(transform.position.x * 1000 + transform.position.y * 100);
                    sprite = SpriteStorage.GetFloatingObject(id);
                    break;
                case Type.Decorator:
                    sr.sortingLayerName = "Platform Set";
                    // Decorations sit well behind both cell orders (-1 and 0).
                    sr.sortingOrder = -100;
                    // A decorator id maps to a set of sprites, and one is picked at random on each
                    // refresh.
                    sprite = skin.GetDecorator(id).Random();
                    break;
                case Type.Beacon:
                    sr.sortingLayerName = "Character";
                    sprite = SpriteStorage.GetBeacon();
                    break;
                case Type.Wall:
                    sprite = SpriteStorage.GetWall();
                    break;
            }

            name = mark;
            sr.sprite = sprite;
        }

        /// <summary>
        /// Casts the result, so a T that doesn't match the spawned type throws
        /// InvalidCastException.
        /// </summary>
        public T Submit<T>() where T : FieldObject
        {
            return (T)Submit();
        }

        [Button]
        public FieldObject Submit()
        {
            // Hides the preview so only the spawned object is seen.
            sr.enabled = false;
            
            FieldObject origin = null;
            switch(type)
            {
                case Type.Cell_Front:
                case Type.Cell_Back:
                    origin = FieldObjectTable.GetCell(type, id);
                    break;
                case Type.Monster:
                case Type.FloatingObject:
                    origin = FieldObjectTable.GetSpawner();
                    break;
                case Type.Decorator:
                    // The id "bush" gets the dedicated Bush prefab; other decorator ids share the
                    // generic prefab and differ only through SetId.
                    if (id == "bush")
                    {
                        origin = FieldObjectTable.GetBush();
                    }
                    else
                    {
                        origin = FieldObjectTable.GetDecorator();
                    }
                    break;
                case Type.Beacon:
                    origin = FieldObjectTable.GetBeacon();
                    break;
                case Type.Wall:
                    origin = FieldObjectTable.GetWall();
                    break;
            }

            // Spawned as a child of the mark, so moving or destroying the mark moves or destroys
            // the object as well.
            FieldObject spawn = Instantiate(origin, transform);
            spawn.transform.localPosition = Vector3.zero;

            // Cells and walls need no further setup; the other types receive the mark's id, which
            // decides what they spawn or show.
            switch (type)
            {
                case Type.Monster:
                    (spawn as Spawner).SetObject(Spawner.Type.Monster, id);
                    break;
                case Type.FloatingObject:
                    (spawn as Spawner).SetObject(Spawner.Type.FloatingObject, id);
                    break;
                case Type.Decorator:
                    (spawn as Decorator).SetId(id);
                    break;
                case Type.Beacon:
                    (spawn as Beacon).SetId(id);
                    break;
            }

            // Set before OnSubmit fires so handlers can already read submitted.
            this.submitted = spawn;

            OnSubmit?.Invoke(spawn);
            return spawn;
        }

        public enum Type
        {
            None,
            Cell_Front,
            Cell_Back,
            Monster,
            FloatingObject,
            Decorator,
            Beacon,
            Wall
        }
    }
}
