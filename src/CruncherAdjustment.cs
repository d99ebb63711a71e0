/// <summary>
/// Pairs a Type tag, TargetQuality or TargetQuantity, with a float quality and an int quantity.
/// </summary>
public class CruncherAdjustment
{
	public Type type;

	public float quality;
	public int quantity;

	public enum Type
	{
		TargetQuality,
		TargetQuantity
	}

}
