/*
 * Component that holds inspector-assigned references to an icon sprite and an amount label for one
 * pack entry.
 */
namespace Assets.Scripts.Views.Params
{
	public class PackItem : UnityEngine.MonoBehaviour
	{
		public UISprite Icon;
		public UILabel Amount;
	}
}
