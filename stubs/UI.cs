// Stand-in for Unity's UI, events and event system (namespaces UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems, UnityEngine.UI.Extensions): texts, images and buttons hold their state;
// the host's event system clicks a button.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { calls.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToList()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();

        // A copy keeps no listener that was added at run time.
        internal override Component Copy()
        {
            Button copy = (Button)base.Copy();
            copy.onClick = new UnityEvent();
            return copy;
        }
    }
}

namespace UnityEngine.UI.Extensions
{
    // GameOverDialog names this namespace and uses nothing in it.
    static class Nothing { }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
