namespace JetBrains.Annotations
{
	/// <summary>
	/// Indicates that the marked symbol is used implicitly (by reflection, by Unity messages such
	/// as Start and Update, or by an external library), so it must not be reported as unused
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.All)]
	public sealed class UsedImplicitlyAttribute : System.Attribute {}
}
