/// <summary>
/// AI のロケットスタートの結果 (CarMoveStraightScript の 0/1/2).
/// </summary>
public enum RaceAiRocketStartState
{
    Normal,
    Success,
    WheelSpin,
}
