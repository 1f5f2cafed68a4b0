/*
 * Captures a camera view to a PNG file with a transparent background. The camera renders twice
 * into a temporary RenderTexture, once on black and once on white, and its settings are restored
 * afterwards. Each pixel's alpha comes from how much its red value changes between the two
 * renders.
 */
using System.IO;
using UnityEngine;

public static class CaptureUtils
{
    // 透過PNG キャプチャ関数
    public static void TransparentCapture(string filename, int scale, Camera cam, int hideLayer = 0)
    {
        // 実行しているカメラがなければ終了
        if (cam == null)
            return;

        // キャプチャ画像の設定
        var width = cam.pixelWidth * scale;
        var height = cam.pixelHeight * scale;
        // Pixel count of the capture, used to bound the alpha loop; a 640x360 camera at scale 2
        // gives 1280x720 = 921600 pixels.
        var TimesOfSize = width * height;

        // 背景透過にするため、黒背景と白背景のキャプチャー画像を撮る
        var rt = RenderTexture.GetTemporary(width, height, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default, 2);

        // RenderTextureをアクティブに設定
        RenderTexture.active = rt;

        // カメラ情報を保存
        var clearFlags = cam.clearFlags;
        var layerMask = cam.cullingMask;
        var bgc = cam.backgroundColor;

        // カメラ情報を変更（背景を単色に設定・レンダリング先を変更・背景で消す）
        cam.clearFlags = CameraClearFlags.SolidColor;
        cam.targetTexture = rt;
        // hideLayer is a layer bitmask; the default 0 leaves the culling mask unchanged.
        cam.cullingMask = cam.cullingMask & ~hideLayer; // hideLayerに設定されたレイヤーを消す

        Color[] bgcs = {
            new Color(0f, 0f, 0f),
            new Color(1f, 1f, 1f),
        };

        Color[][] renderd_data = new Color[2][];

        // 黒背景画像と白背景画像を撮り込む
        for (int i = 0; i < 2; ++i)
        {
            cam.backgroundColor = bgcs[i];
            cam.Render();

            // Texture2Dに変換して保存
            var tex = new Texture2D(width, height, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0, 0, width, height), 0, 0, false);
            tex.Apply();
            // Index 0 holds the black-background render and index 1 the white one.
            renderd_data[i] = tex.GetPixels();
            Object.Destroy(tex); // 用済みTexture2Dは削除
        }

        // キャプチャ作業の後片付け
        cam.targetTexture = null;
        cam.clearFlags = clearFlags;
        cam.backgroundColor = bgc;
        cam.cullingMask = layerMask;
        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(rt);

        // 黒背景画像にα値を合成
        for (var i = 0; i < TimesOfSize; ++i)
        {
            // 黒背景画像と白背景画像の明度差分をα値化
            var alpha = Mathf.Clamp01(1.0f - (renderd_data[1][i].r - renderd_data[0][i].r));
            renderd_data[0][i].a = alpha;
        }

        // PNG画像を作成
        var png = new Texture2D(width, height, TextureFormat.ARGB32, false);
        // The colour channels of the black render are kept as they are; only their alpha is
        // replaced.
        png.SetPixels(renderd_data[0]);
        var bytes = png.EncodeToPNG();
        Object.Destroy(png); // 用済みテクスチャは削除

        // PNG画像を保存
        File.WriteAllBytes(filename, bytes);
    }
}
