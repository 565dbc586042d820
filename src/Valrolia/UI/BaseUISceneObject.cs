using UnityEngine;

namespace Valrolia.UI
{
    /// <summary>
    /// Base for items held by a UI scene; subclasses override Remove and SetContent.
    /// </summary>
    public class BaseUISceneObject : MonoBehaviour
    {
        public virtual void Remove() { }     //call to remove this UI element

        public virtual void SetContent() { }    //assign content to the UI element
    }
}
