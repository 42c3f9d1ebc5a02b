namespace JetBrains.Annotations
{
	/// <summary>
	/// Indicates that the value of the marked element could be <c>null</c> sometimes, so a check
	/// for <c>null</c> is needed before use
	/// </summary>
	[System.AttributeUsage(
		System.AttributeTargets.Method | System.AttributeTargets.Parameter | System.AttributeTargets.Property |
		System.AttributeTargets.Delegate | System.AttributeTargets.Field)]
	public sealed class CanBeNullAttribute : System.Attribute {}
}
