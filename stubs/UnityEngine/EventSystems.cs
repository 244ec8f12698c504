// Stand-in for the game engine's event system: answers whether the current touch is on a button.
namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current;

        public bool IsPointerOverGameObject(int pointerId) => Input.touchOnButton;

        internal override void OnActivated() { current = this; }
    }
}
