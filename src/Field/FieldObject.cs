/*
 * Base of every object a mark turns into. Initialize runs on Start, after the mark has handed on
 * its id, and follows the selected skin from then until the object is destroyed.
 */
using Sirenix.OdinInspector;

namespace Field
{
    public class FieldObject : SerializedMonoBehaviour
    {
        void Start()
        {
            Initialize();
        }

        void OnDestroy()
        {
            Skin.RemoveEvent(SetSkin);
        }

        public virtual void Initialize()
        {
            Skin.AddEvent(SetSkin);
        }

        protected virtual void SetSkin(Skin skin)
        {
        }

        public virtual void Visit()
        {
        }
    }
}
