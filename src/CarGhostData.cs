/*
 * Captures one run as a ghost record and converts it to and from a compact little-endian binary
 * form, with a Base64 entry point for text. The recording constructor copies start RPM, nitro
 * history and per-corner drift data from a RaceCarInformation into internalData. ExportBinary
 * writes that object field by field, and ImportBinary reads the same order back. ImportBinary
 * replaces internalData only when the whole buffer parses and is consumed exactly.
 */
using System;
using System.IO;

/// <summary>
/// ゴーストデータ: プレイヤーの走り (スタート時の回転数, コーナーごとのドリフト ON/OFF の距離と評価, ニトロを使った位置).
/// バイナリ (リトルエンディアン): "GD" 版1 | startRpm | ニトロ数, 率... | コーナー数, (距離, 評価)...
/// </summary>
public class CarGhostData
{
    /// <summary>
    /// Two magic bytes plus a format version byte; ImportBinary rejects any buffer whose first
    /// three bytes differ, so a layout change can be told apart by the third byte.
    /// </summary>
    private static readonly byte[] HEADER = { (byte)'G', (byte)'D', 1 };

    public RaceAiGhostDataParameter internalData = new RaceAiGhostDataParameter();

    public CarGhostData() { }

    public CarGhostData( RaceCarInformation info ) {
        internalData.startRpm = info.startRpm;
        internalData.nitroRatings = info.nitroUseHistory.ToArray();
        internalData.corners = new RaceAiGhostDataParameter.Corner[info.JustPosDataList.Count];
        for ( int i = 0; i < internalData.corners.Length; i++ ) {
            var jp = info.JustPosDataList[i];
            internalData.corners[i] = new RaceAiGhostDataParameter.Corner();
            // JustPosData.distance は実測の半分 (CarMoveCurveScript). 再生側は実測の距離で判定するので戻す.
            internalData.corners[i].dist = jp.driftTiming == RaceCarInformation.DriftTiming.None ? float.PositiveInfinity : jp.distance * 2.0f;
            internalData.corners[i].driftTiming = (int)jp.driftTiming;
        }
    }

    public byte[] ExportBinary() {
        var ms = new MemoryStream();
        // Disposing the writer also closes ms, but MemoryStream.ToArray still returns the bytes
        // after close, so reading them afterwards works.
        using ( var w = new BinaryWriter( ms ) ) {
            w.Write( HEADER );
            w.Write( internalData.startRpm );
            w.Write( internalData.nitroRatings.Length );
            foreach ( float r in internalData.nitroRatings )
                w.Write( r );
            w.Write( internalData.corners.Length );
            foreach ( var c in internalData.corners ) {
                w.Write( c.dist );
                w.Write( c.driftTiming );
            }
        }
        return ms.ToArray();
    }

    // 壊れたデータなら false を返し、中身はそのまま.
    public bool ImportBinary( byte[] data ) {
        try {
            var r = new BinaryReader( new MemoryStream( data ) );
            foreach ( byte b in HEADER )
                if ( r.ReadByte() != b )
                    return false;
            var d = new RaceAiGhostDataParameter();
            d.startRpm = r.ReadSingle();
            // ReadCount caps each count by the bytes left, so a corrupt count throws before a huge
            // array is allocated. Ratings take 4 bytes each; corners take 8 (a float plus an int).
            d.nitroRatings = new float[ReadCount( r, 4 )];
            for ( int i = 0; i < d.nitroRatings.Length; i++ )
                d.nitroRatings[i] = r.ReadSingle();
            d.corners = new RaceAiGhostDataParameter.Corner[ReadCount( r, 8 )];
            for ( int i = 0; i < d.corners.Length; i++ ) {
                d.corners[i] = new RaceAiGhostDataParameter.Corner();
                d.corners[i].dist = r.ReadSingle();
                d.corners[i].driftTiming = r.ReadInt32();
            }
            // Trailing bytes after the last corner also count as corrupt.
            if ( r.BaseStream.Position != data.Length )
                return false;
            // Assigned only after a full parse, so any failure leaves the previous data untouched.
            internalData = d;
            return true;
        }
        catch ( Exception ) {    // 途中で終わっている, null
            return false;
        }
    }

    /// <summary>
    /// Invalid Base64 gives false, the same as a corrupt payload.
    /// </summary>
    public bool ImportBase64( string base64 ) {
        try {
            return ImportBinary( Convert.FromBase64String( base64 ) );
        }
        catch ( FormatException ) {
            return false;
        }
    }

    // 要素数 (残りのバイト数に収まらなければ壊れている).
    private static int ReadCount( BinaryReader r, int elementSize ) {
        int n = r.ReadInt32();
        // With 20 bytes left and elementSize 8, counts above 2 are rejected; the thrown exception
        // is caught in ImportBinary and becomes false.
        if ( n < 0 || n > (r.BaseStream.Length - r.BaseStream.Position) / elementSize )
            throw new InvalidDataException();
        return n;
    }
}
