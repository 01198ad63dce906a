using UnityEngine;

namespace ExtensionMethods
{
	/// <summary>
	/// Shortcuts on components.
	/// </summary>
	public static class ComponentExtensions
	{
		/// <summary>
		/// Shows or hides the component's whole GameObject, e.g. a Button.
		/// </summary>
		public static void SetActive(this Component component, bool value)
		{
			component.gameObject.SetActive(value);
		}
	}
}
