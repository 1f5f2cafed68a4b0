/// <summary>
/// Japan is the only value and equals 0.
/// </summary>
public enum Region
{
	Japan,
}
