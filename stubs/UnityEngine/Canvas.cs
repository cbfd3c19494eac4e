// Stand-in for the engine (UnityEngine): plain, written from how the game calls it.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }
}
