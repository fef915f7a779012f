/*
 * A front or back platform cell whose sprite comes from the skin by its id.
 */
using UnityEngine;

namespace Field
{
    public class Cell : FieldObject
    {
        public enum Type
        {
            Front,
            Back
        }

        [SerializeField]
        Type type;
        [SerializeField]
        string id;

        protected override void SetSkin(Skin skin)
        {
            base.SetSkin(skin);
            GetComponent<SpriteRenderer>().sprite = skin.GetCellSprite(type, id);
        }
    }
}
