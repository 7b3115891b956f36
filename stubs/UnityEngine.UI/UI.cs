// Stand-in for Unity UI (not the real library): Graphic/Image/Text state and Button with onClick, no drawing or raycasts.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public virtual Color color { get => m_Color; set => m_Color = value; }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        // As Unity decides it: active and enabled, interactable, and no enabled CanvasGroup above (up to one
        // with ignoreParentGroups) that is non-interactable or lets raycasts through.
        public virtual bool IsInteractable()
        {
            if (this == null || !ActiveAndEnabled() || !m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g == null || !g.enabled) continue;
                if (!g.interactable || !g.blocksRaycasts) return false;
                if (g.ignoreParentGroups) break;
            }
            return true;
        }

        bool ActiveAndEnabled() => enabled && gameObject.activeInHierarchy;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        // Host tap: invokes onClick only when the button could take the click; returns whether it did.
        public bool Press()
        {
            if (!IsInteractable()) return false;
            m_OnClick.Invoke();
            return true;
        }
    }
}
