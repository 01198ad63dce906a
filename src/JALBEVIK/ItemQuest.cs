/*
 * Base component for one quest row: it holds the row's description text, block image and block,
 * and gives overridable hooks for click, reward-ad callback and destroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JALBEVIK
{
	public class ItemQuest : MonoBehaviour
	{

		public Text txtDescription;
		public Image imgBlock;

        public Block block;

        public virtual void OnButtonClicked()
        {
			Debug.Log("Item Quest Button Pressed");
        }
        public virtual void CallbackAfterRewardAds()
        {
            Debug.Log("Callback After Reward");
        }

		public virtual void DestroyItem()
		{
		}
	}

}
