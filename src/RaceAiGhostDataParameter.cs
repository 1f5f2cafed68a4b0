using System;

/// <summary>
/// ゴーストデータの中身. コーナーはドリフト ON, OFF の順に 2 つずつ並ぶ.
/// </summary>
[Serializable]
public class RaceAiGhostDataParameter
{
    // RaceCarInformation.DriftTiming と同じ番号.
    public enum DriftTiming
    {
        Ultimate = 5,
    }

    [Serializable]
    public class Corner
    {
        public float dist;      // ジャスト位置からの距離 (m, 実測値. 押さなかったら +∞)
        public int driftTiming;
    }

    public float startRpm;
    public float[] nitroRatings = new float[0];    // ニトロを使ったノーズ位置 (パスの率)
    public Corner[] corners = new Corner[0];
}
