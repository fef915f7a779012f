/*
 * A beacon placed by a mark, keeping the mark's id.
 */
using UnityEngine;

namespace Field
{
    public class Beacon : FieldObject
    {
        [SerializeField]
        string id;

        public void SetId(string id)
        {
            this.id = id;
        }
    }
}
