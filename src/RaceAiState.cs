/// <summary>
/// AI が受け取るレースの状態. 0 (None) は「まだ何も受け取っていない」.
/// </summary>
public enum RaceAiState
{
    None,
    Ready,
    Straight,
    Curve,
    Goal,
}
