/// <summary>
/// Holds forward and sideways friction values, each starting at 1.
/// </summary>
[System.Serializable]
public class TireFrictionMod {
	public float forward = 1f;
	public float sideways = 1f;
}
