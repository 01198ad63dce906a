// Stand-in for UIShiny of the UIEffect package (Coffee.UIExtensions): the shine effect on a UI
// graphic. Nothing is drawn; Play and Stop keep the state.
using UnityEngine;

namespace Coffee.UIExtensions
{
    public class UIShiny : MonoBehaviour
    {
        public bool isPlaying;

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }
    }
}
