/*
 * A swappable set of cell, decoration and background sprites plus environment and music clips. One
 * skin is selected at a time, with the table's default as fallback, and Use makes a skin current
 * and notifies subscribers. Decoration and background lookups fall back to the default skin. Cell
 * lookups find the id in cellTypes and return the sprite at the same position in the front or back
 * grid.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;
using System.Collections.Generic;

namespace Field
{
    [CreateAssetMenu(menuName = "Field Skin")]

    public class Skin : SerializedScriptableObject
    {
        #region Skin Setting

        static Skin _selected;

        /// <summary>
        /// Resolved on first read, so the default applies until some skin calls Use or this is set.
        /// </summary>
        public static Skin selected
        {
            get
            {
                if (_selected == null)
                {
                    _selected = FieldObjectTable.GetDefaultSkin();
                }
                return _selected;
            }
            set
            {
                _selected = value;
            }
        }

        static event Action<Skin> OnUseSkin;

        /// <summary>
        /// Calls the listener right away with the current skin, then subscribes it, so it sees the
        /// present choice and every later one.
        /// </summary>
        public static void AddEvent(System.Action<Skin> action)
        {
            action.Invoke(selected);
            OnUseSkin += action;
        }

        public static void RemoveEvent(System.Action<Skin> action)
        {
            OnUseSkin -= action;
        }

        #endregion

        #region Cells

        const string CELL_HEADER = "Cell_";
        const string FRONT_HEADER = "Cell_Front_";
        const string BACK_HEADER = "Cell_Back_";

        /// <summary>
        /// Grid size shared by the id grid and the sprite grids, so one index pair addresses all of
        /// them.
        /// </summary>
        const int cellWidth = 8;
        const int cellHeight = 3;

        [TabGroup("Cell Types"), Header("Cell Types"), SerializeField, TableMatrix(SquareCells = true)]
        string[,] cellTypes;

        [TabGroup("Front"), Header("Front"), SerializeField, TableMatrix(SquareCells = true)]
        Sprite[,] frontCells;

        [TabGroup("Tmp"), Header("Back"), SerializeField, TableMatrix(SquareCells = true)]
        Sprite[,] tmpCells;

        [TabGroup("Back"), Header("Back"), SerializeField, TableMatrix(SquareCells = true)]
        Sprite[,] backCells;

        /// <summary>
        /// Allocates the id grid and both sprite grids at 8 by 3 so they line up index for index.
        /// </summary>
        public Skin()
        {
            cellTypes = new string[cellWidth, cellHeight];
            frontCells = new Sprite[cellWidth, cellHeight];
            backCells = new Sprite[cellWidth, cellHeight];
        }

        #endregion

        [TabGroup("Decoreator"), Header("Decoreator"), SerializeField, TableMatrix(SquareCells = true), DictionaryDrawerSettings(DisplayMode = DictionaryDisplayOptions.OneLine)]
        Dictionary<string, Sprite[]> decorators;

        [TabGroup("Background"), Header("Background"), SerializeField, TableMatrix(SquareCells = true), DictionaryDrawerSettings(DisplayMode = DictionaryDisplayOptions.OneLine)]
        Dictionary<string, Sprite> backgrounds;

        [SerializeField]
        AudioClip env;
        [SerializeField]
        AudioClip bgm;

        public AudioClip GetBgm()
        {
            return bgm;
        }

        public AudioClip GetEnv()
        {
            return env;
        }

        /// <summary>
        /// Matches the uppercased id, so grid ids must be stored in upper case; e.g. "tl" found at
        /// [3,0] returns group[3,0]. An unknown id returns null here instead of throwing.
        /// </summary>
        Sprite GetCell(Sprite[,] group, string id)
        {
            for (int i = 0; i < cellTypes.GetLength(0); i++)
            {
                for (int j = 0; j < cellTypes.GetLength(1); j++)
                {
                    if (cellTypes[i, j] == id.ToUpper())
                    {
                        return group[i, j];
                    }
                }
            }

            return null;
        }

        public Sprite GetCellSprite(Cell.Type type, string id)
        {
            Sprite[,] group = null;

            if(type == Cell.Type.Back)
            {
                group = backCells;
            }

            if (type == Cell.Type.Front)
            {
                group = frontCells;
            }

            return GetCell(group, id);
        }

        /// <summary>
        /// A missing id defers to the default skin; if this skin is the default, it throws with the
        /// id, so there is never more than one fallback step.
        /// </summary>
        public Sprite[] GetDecorator(string id)
        {
            if (!decorators.ContainsKey(id))
            {
                Skin defaultSkin = FieldObjectTable.GetDefaultSkin();
                if (this == defaultSkin)
                {
                    throw new System.Exception(id);
                }
                return defaultSkin.GetDecorator(id);
            }
            return decorators[id];
        }

        public Sprite GetBackground(string id)
        {
            if (!backgrounds.ContainsKey(id))
            {
                Skin defaultSkin = FieldObjectTable.GetDefaultSkin();
                if (this == defaultSkin)
                {
                    throw new System.Exception(id);
                }
                return defaultSkin.GetBackground(id);
            }
            return backgrounds[id];
        }

        [Button]
        public void Use()
        {
            // Set before notifying so listeners that read selected already see the new skin.
            selected = this;
            OnUseSkin?.Invoke(this);
        }

        public override string ToString()
        {
            return $"Skin({base.name})";
        }
    }
}
