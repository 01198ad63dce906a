// Stand-in for UIShiny of the UIEffect package (Coffee.UIExtensions): the shine effect on a UI
// graphic. Nothing is drawn; only whether it is playing is kept.
using UnityEngine;

namespace Coffee.UIExtensions
{
    public class UIShiny : MonoBehaviour
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }
    }
}
