using UnityEngine;
using UnityEngine.UI;

namespace JALBEVIK
{
    /// <summary>
    /// Empty component with no behaviour.
    /// </summary>
    public class ScrollViewController : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
