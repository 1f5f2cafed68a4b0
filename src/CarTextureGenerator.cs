/*
 * Builds a recolored texture for chosen child parts of a car. Matching descendants are collected
 * once in Start. generate then reads the pixels of the base texture and of an optional sticker,
 * and generateCore runs a per-pixel color transform, either inline or on a worker thread. Finally
 * the result is written to each part's material. GenMode is the shared state: FIRE starts the
 * work, INPROGRESS means ocols is awaited, and LateUpdate keeps calling generate until COMPLETE.
 * Any other mode set during a run makes the pixel loop stop early.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Threading;

public class CarTextureGenerator : MonoBehaviour
{
    //--------------------------------------------------------------
    public Texture2D Basetex;         // ベースのテクスチャ
    public XRGB       BasetexRGBAdd;  // ベースのRGBをaddする量 0.0 〜 1.0
    public int        BasetexRGBShuffle;
    public float      BasetexHueAdd;        // ベースの指定HUEの足し込み 0f～360f
    public float      BasetexSaturationAdd; // ベースの指定Saturationの足し込み -100f～100f

    public Texture2D Sticker;        // 被せるテクスチャ
    /// <summary>
    /// Cached from Sticker in Start, so a sticker assigned later is not seen by generate.
    /// </summary>
    private bool StickerExists;   // 被せるテクスチャがある
    public XRGB       StickerRGBAdd;  // ベースのRGBをaddする量 0.0 〜 1.0
    public int        StickerRGBShuffle;
    public float      StickerHueAdd;        // ベースの指定HUEの足し込み 0f～360f
    public float      StickerSaturationAdd; // ベースの指定Saturationの足し込み -100f～100f

    /// <summary>
    /// Compared exactly against each descendant's name in SearchTransform, and every match is
    /// textured.
    /// </summary>
    public string[] PartsNames = {
        "body_ref_all",
        "body_noref_all",
    };

    public enum GENTIMING
    {
        START,              // Start時に生成
        SINGLE_THREAD,      // シングルスレッド１フレーム(Start 2 LateUpdate)
        MULTI_THREAD,       // マルチスレッド１フレーム(Start 2 LateUpdate)

        EXTERNAL_SINGLE,    // 外部から指示を受けてシングルスレッド１フレーム
        EXTERNAL_MULTI,     // 外部から指示を受けてマルチスレッド１フレーム

        DEBUG,
    };
    /// <summary>
    /// Decides what sets FIRE. START and the EXTERNAL timings fire inside generate itself,
    /// SINGLE_THREAD and MULTI_THREAD fire on the first LateUpdate, and DEBUG fires once the object
    /// has moved more than 30 units from that first position.
    /// </summary>
    public GENTIMING GenerateTiming = GENTIMING.MULTI_THREAD;
    //--------------------------------------------------------------

    public enum GEN_MODE
    {
        NONE,
        FIRE,                 // 発火
        INPROGRESS,
        OUTPUTREADY,          // 画像生成終了
        COMPLETE,             // 生成完了
        ABORT,
    }

    /// <summary>
    /// gos[0] supplies the base texture when Basetex is unset, and every entry receives the result.
    /// </summary>
    private List<GameObject> gos = new List<GameObject>();

    private int nFrame = 0;
    private GEN_MODE GenMode = GEN_MODE.NONE;

    private Color[] bcols;
    private Color[] scols;

    /// <summary>
    /// Stays null until generateCore has filled every pixel, so a non-null value is the completion
    /// signal that generate polls.
    /// </summary>
    private Color[] ocols;

    private int blen;
    private int bwid, bhei, swid, shei;

    /// <summary>
    /// Set to the row generateCore is working on, running from 0 to bhei - 1 during the loop.
    /// </summary>
    public int Y;

    public Color   MasterColor = Color.white;      // ベース色合成用
    public float   MasterBrightness = 1.0f;
    public float   BasetexSaturationMul = 1.0f; // ベースの指定Saturationの掛け算 1.0 〜 0.0
    public float   StickerSaturationMul = 1.0f; // ベースの指定Saturationの掛け算 1.0 〜 0.0

    private Vector3 posi0;

    private bool firstUpdate = true;

    public bool ready
    {
        get
        {
            return GenMode == GEN_MODE.COMPLETE;
        }
    }

    void Start()
    {
        StickerExists = Sticker != null;

        // Must run before any generate call, because both the base-texture lookup and the material
        // assignment iterate gos.
        SearchTransform(transform);

        if (GenerateTiming == GENTIMING.START)
        {
            generate();
        }
    }

    //--------------------------------------------------------------
    void SearchTransform(Transform mtra)
    {
        // Walks all descendants depth-first, but not mtra itself. A matching child is added once
        // because of the break, and its own children are still searched.
        foreach (Transform child in mtra)
        {
            foreach (string s in PartsNames)
            {
                if (s == child.name &&
                    child != null &&
                    child.gameObject != null)
                {
                    gos.Add(child.gameObject);
                    break;
                }
            }

            SearchTransform(child);
        }
    }

    //--------------------------------------------------------------
    void LateUpdate()
    {
        nFrame++;

        if (firstUpdate)
        {
            firstUpdate = false;
            // Reference position for the DEBUG distance trigger.
            posi0 = transform.position;

            if (GenerateTiming == GENTIMING.SINGLE_THREAD ||
                GenerateTiming == GENTIMING.MULTI_THREAD)
            {
                GenMode = GEN_MODE.FIRE;
            }
        }

        if (GenerateTiming == GENTIMING.DEBUG)
        {
            if (GenMode == GEN_MODE.NONE)
            {
                float d = Vector3.Distance(posi0, transform.position);
                if (d > 30f)
                {
                    GenMode = GEN_MODE.FIRE;
                }
            }
        }

        // Called every frame while work is pending, so a run fired here is applied on a later
        // frame, once ocols appears.
        if (GenMode == GEN_MODE.FIRE || GenMode == GEN_MODE.INPROGRESS) generate();
    }

    //--------------------------------------------------------------
    public void generate()
    {
        // Further calls do nothing once the texture has been applied.
        if (GenMode == GEN_MODE.COMPLETE) return;

        GEN_MODE curMode = GenMode;

        // Only NONE is promoted to FIRE here, and only for START and the EXTERNAL timings. With
        // SINGLE_THREAD or MULTI_THREAD, a call before the first LateUpdate does nothing.
        if (GenMode == GEN_MODE.NONE)
        {
            if (GenerateTiming == GENTIMING.START ||
                GenerateTiming == GENTIMING.EXTERNAL_SINGLE ||
                GenerateTiming == GENTIMING.EXTERNAL_MULTI)
            {
                curMode = GEN_MODE.FIRE;
            }
        }

        if (curMode == GEN_MODE.FIRE)
        {
            // Set before the work starts, so the mode check in generateCore passes and LateUpdate
            // keeps polling.
            GenMode = GEN_MODE.INPROGRESS;

            Texture2D mainTex;
            if (Basetex == null)
            {
                // Reading Renderer.material gives that renderer its own material instance, which
                // OnDestroy destroys later. This path needs at least one matched part.
                Material mat = gos[0].GetComponent<Renderer>().material;
                mainTex = mat.GetTexture("_MainTex") as Texture2D;
            }
            else
            {
                mainTex = Basetex;
            }
            bwid = mainTex.width;
            bhei = mainTex.height;
            // GetPixels needs a readable texture and returns bwid * bhei colors, row by row from
            // the bottom.
            bcols = mainTex.GetPixels();
            blen = bcols.Length;

            if (StickerExists)
            {
                Texture2D stickerCopy = Object.Instantiate(Sticker) as Texture2D;
                swid = stickerCopy.width;
                shei = stickerCopy.height;
                scols = stickerCopy.GetPixels();
                Object.Destroy(stickerCopy);
            }

            // Threaded runs return at once. Single-threaded runs fill ocols right now, but curMode
            // is still FIRE, so the texture is applied on the next generate call.
            if (GenerateTiming == GENTIMING.MULTI_THREAD ||
                GenerateTiming == GENTIMING.EXTERNAL_MULTI)
            {
                Thread thread = new Thread(generateCore);
                thread.Start();
            }
            else
            {
                generateCore();
            }
        }

        // Tests curMode rather than GenMode, so a run fired earlier in this same call is not
        // applied here.
        if (curMode == GEN_MODE.INPROGRESS && ocols != null)
        {
            // ocols がつくられたらほぼ終了
            bcols = null;
            scols = null;

            // 以下で生成する
            Texture2D retTex = new Texture2D(bwid, bhei);
            retTex.SetPixels(ocols);
            retTex.Apply();

            // Every matched part receives the same generated texture.
            foreach (GameObject go in gos)
            {
                Material m = go.GetComponent<Renderer>().material;

                m.SetTexture("_MainTex", retTex);

                if (GenerateTiming == GENTIMING.DEBUG)
                {
                    m.SetColor("_Color", Color.white);
                }
            }

            GenMode = GEN_MODE.COMPLETE;
        }
    }

    //--------------------------------------------------------------
    void generateCore()
    {
        // Filled locally and published to ocols only at the end, so a partial result is never
        // applied.
        Color[] oc = new Color[blen];

        // ベーステクスチャを回す
        for (int v = 0; v < bhei; ++v)
        {
            Y = v;

            // Picks the nearest sticker row by integer scaling. With bhei 1024 and shei 512, row
            // 700 samples sticker row 700 * 512 / 1024 = 350.
            int v3 = v * shei / bhei;

            for (int u = 0; u < bwid; ++u)
            {
                // Checked for every pixel, so an ABORT set by OnDestroy stops the worker quickly
                // and ocols is never set.
                if (GenMode != GEN_MODE.INPROGRESS) return;

                int u3 = u * swid / bwid;

                int i = bwid * v + u;
                int i3 = swid * v3 + u3;

                // Base and sticker are each recolored, then multiplied channel by channel, alpha
                // included, with MasterColor and scaled by MasterBrightness.
                Color d0 = changeColor(bcols[i], BasetexRGBAdd, BasetexRGBShuffle, BasetexHueAdd, BasetexSaturationMul, BasetexSaturationAdd);

                if (StickerExists)
                {
                    Color d3 = changeColor(scols[i3], StickerRGBAdd, StickerRGBShuffle, StickerHueAdd, StickerSaturationMul, StickerSaturationAdd);
                    oc[i] = MasterColor * d0 * d3 * MasterBrightness;
                }
                else
                {
                    oc[i] = MasterColor * d0 * MasterBrightness;
                }
            }
        }

        ocols = oc;
    }

    //--------------------------------------------------------------
    Color changeColor(Color icol, XRGB add, int shuffle, float hueAdd, float satMul, float satAdd)
    {
        // Each channel gets its offset and is clamped to 0..1, so 0.8 + 0.5 gives 1.0. Alpha is
        // kept as is.
        float r = Mathf.Clamp01(icol.r + add.r);
        float g = Mathf.Clamp01(icol.g + add.g);
        float b = Mathf.Clamp01(icol.b + add.b);
        Color ret;
        // Reorders the channels. Any value other than 0 to 4, negatives included, falls to the
        // default order (g, r, b).
        switch (shuffle)
        {
            case 0: ret = new Color(r, g, b, icol.a); break;
            case 1: ret = new Color(g, b, r, icol.a); break;
            case 2: ret = new Color(b, r, g, icol.a); break;
            case 3: ret = new Color(r, b, g, icol.a); break;
            case 4: ret = new Color(b, g, r, icol.a); break;
            default: ret = new Color(g, r, b, icol.a); break;
        }

        // need HueAdd or Saturation Mul or Add
        if (hueAdd != 0.0f || satMul != 1.0f || satAdd != 0.0f)
        {
            HSBA hsba = new HSBA(ret);
            hsba.AddHue(hueAdd);
            hsba.ModifySaturation(satMul, satAdd);
            ret = hsba.ToColor();
        }

        return ret;
    }

    //--------------------------------------------------------------
    void OnDestroy()
    {
        // Flags an unfinished run so the worker loop exits at its next pixel.
        if (GenMode != GEN_MODE.COMPLETE)
        {
            GenMode = GEN_MODE.ABORT;
        }

        foreach (var go in gos)
        {
            // Destroys each part's renderer material instance.
            if (go != null && go.GetComponent<Renderer>() != null && go.GetComponent<Renderer>().material != null)
            {
                DestroyImmediate(go.GetComponent<Renderer>().material);
            }
        }
    }

}
