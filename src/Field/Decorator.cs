/*
 * A decoration showing one sprite, picked at random, of its id's set in the skin; a skin change
 * picks again.
 */
using UnityEngine;

namespace Field
{
    public class Decorator : FieldObject
    {
        [SerializeField]
        string id;

        Skin skin;

        public void SetId(string id)
        {
            this.id = id;
            UpdateSprite();
        }

        protected override void SetSkin(Skin skin)
        {
            base.SetSkin(skin);
            this.skin = skin;
            UpdateSprite();
        }

        void UpdateSprite()
        {
            if (skin == null || string.IsNullOrEmpty(id)) return;

            GetComponent<SpriteRenderer>().sprite = skin.GetDecorator(id).Random();
        }
    }
}
