/*
 * Holds the prefabs that marks turn into, plus the default skin, as a singleton asset read through
 * static getters. Cell prefabs are found by id: cellTypes is a grid of ids laid out like
 * frontCells and backCells, and the position where an id is found picks the prefab in the chosen
 * grid. The getters return the prefab assets themselves, and callers instantiate them.
 */
using System.Collections.Generic;

using UnityEngine;
using Sirenix.OdinInspector;

namespace Field
{
    [System.Serializable]
    public class FieldObjectTable : SingletonScriptableObject<FieldObjectTable>
    {
        [SerializeField]
        Skin defaultSkin;

        [SerializeField]
        MarkData none;

        [TabGroup("CellType"), Header("Cell Types"), SerializeField, TableMatrix(SquareCells = true)]
        string[,] cellTypes;

        [TabGroup("Front"), Header("Front"), SerializeField, TableMatrix(SquareCells = true)]
        FieldObject[,] frontCells;

        [TabGroup("Back"), Header("Back"), SerializeField, TableMatrix(SquareCells = true)]
        FieldObject[,] backCells;

        [SerializeField]
        Bush bush;
        [SerializeField]
        Decorator decorator;
        [SerializeField]
        Spawner spawner;
        [SerializeField]
        Beacon beacon;
        [SerializeField]
        FieldObject wall;

        [SerializeField]
        Dictionary<FloatingObject.Type, FloatingObject> floatingObjects;

        [System.Serializable]
        public struct MarkData
        {
            public string mark;
            [PreviewField(50, Sirenix.OdinInspector.ObjectFieldAlignment.Center)]
            public FieldObject obj;
        }

        /// <summary>
        /// Compares against the uppercased id, so grid ids must be stored in upper case. E.g. id
        /// "tl" matching an entry "TL" at [2,1] returns backCells[2,1] for Cell_Back. An id absent
        /// from the grid throws, with the id as the message.
        /// </summary>
        public static FieldObject GetCell(FieldObjectMark.Type type, string id)
        {
            FieldObject[,] group = null;
            if(type == FieldObjectMark.Type.Cell_Back)
            {
                group = instance.backCells;
            }
            if (type == FieldObjectMark.Type.Cell_Front)
            {
                group = instance.frontCells;
            }

            for (int i = 0; i < instance.cellTypes.GetLength(0); i++)
            {
                for (int j = 0; j < instance.cellTypes.GetLength(1); j++)
                {
                    if (instance.cellTypes[i, j] == id.ToUpper())
                    {
                        return group[i, j];
                    }
                }
            }

            throw new System.Exception(id);
        }

        public static Skin GetDefaultSkin()
        {
            return instance.defaultSkin;
        }

        public static Spawner GetSpawner()
        {
            return instance.spawner;
        }

        public static Bush GetBush()
        {
            return instance.bush;
        }

        public static Decorator GetDecorator()
        {
            return instance.decorator;
        }

        public static Beacon GetBeacon()
        {
            return instance.beacon;
        }

        public static FieldObject GetWall()
        {
            return instance.wall;
        }

        /// <summary>
        /// An unmapped type throws with the type name instead of returning null.
        /// </summary>
        public static FloatingObject GetFloatingObject(FloatingObject.Type type)
        {
            if(!instance.floatingObjects.ContainsKey(type))
            {
                throw new System.Exception(type.ToString());
            }

            return instance.floatingObjects[type];
        }
    }
}
