/*
 * Component that holds a reference to its ShopTabs object.
 */
using UnityEngine;

namespace WELDAZO.Runner.Views
{
	public class ShopTab : MonoBehaviour
	{
		public ShopTabs Tabs;
		
		public void PlayTabTweens(bool playOpeningAnimation)
		{
		}
	}
}
