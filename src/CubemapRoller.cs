/*
 * Rolls the reflection cubemaps on an object's materials as the object moves, and swaps in the
 * cubemap of a nearby stage holder once the object passes it. On its first LateUpdate an instance
 * decides whether it is master, collects its own renderers whose shader name qualifies, and scans
 * the stage once for holder objects into a shared static list. Each later frame it tracks the
 * nearest holder within SearchRadius and switches cubemaps when the distance stops shrinking. The
 * master turns static sky and ground quaternions by horizontal movement, and every instance pushes
 * the resulting basis vectors to its materials.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// In edit mode Application.isPlaying is false, so no instance becomes master or scans holders;
/// only the material properties are sent.
/// </summary>
[ExecuteInEditMode]
public class CubemapRoller : MonoBehaviour
{

    public bool Rolling = true;

    /// <summary>
    /// Any instance whose tag matches may become master; the value "Always" makes every instance
    /// eligible while playing.
    /// </summary>
    public string MasterTag = "Player";

    /// <summary>
    /// Degrees of sky rotation per world unit of horizontal movement; zero turns sky rolling off,
    /// because initMaster derives SkyMovable from it.
    /// </summary>
    public float SkySpeed = 3;

    /// <summary>
    /// Degrees of ground rotation per world unit of movement; zero turns ground rolling off through
    /// GndMovable.
    /// </summary>
    public float GndSpeed = 18;

    public float SearchRadius = 10;

    public float SkyScale = 0.5f;

    public float GndScale = 0.5f;

    void Start()
    {
        // Squared once here so that moyori can compare squared distances; later edits to
        // SearchRadius are not seen until Start runs again.
        SearchRadius2 = SearchRadius * SearchRadius;
        // Resets the shared statics so that the scene's first eligible instance can become master
        // and the stage is scanned afresh.
        MasterExists = false;
        stageObjs = null;
        CHs0 = null;
    }

    
    public bool showCubemapHolders = false;
    bool prevShowCubemapHolders;

    int nFrame = 0;
    void LateUpdate()
    {
        nFrame++;
        // One-time setup; ready stays true until OnDestroy, so this block runs once per instance.
        if (!ready)
        {
            // The first instance that passes these checks sets MasterExists in initMaster, so
            // later instances fail the first test and stay non-master.
            isMaster = !MasterExists && Application.isPlaying && ("Always" == MasterTag || (tag != null && tag == MasterTag));
            auto_change = Application.isPlaying;

            if (isMaster)
            {
                initMaster();
            }
           
            findRefObjs();
            if (auto_change)
            {
                findCubemapHolders();
            }

            if (auto_change)
            {
                // The nearest holder is applied at once, so the model starts with the closest
                // cubemap instead of waiting until it passes a holder.
                moyori();

                if (nowCH != null)
                {
                    // A holder whose cubemap was applied leaves CHs and is never chosen again by
                    // moyori.
                    CHs.Remove(nowCH);
                    kennais.Remove(nowCH);

                    Cubemap nowCube = nowCH.GetComponent<Renderer>().material.GetTexture("_Cube") as Cubemap;
                    if (nowCube != null)
                    {
                        distribute_cubemaps(nowCube);
                    }
                    if (isMaster && cubemapMaker)
                    {
                        shooters.Add(nowCH);
                    }
                }
            }

            sendProperties();

            ready = true;
            // Colours set before setup were queued, because refObjs and refObj2propName are empty
            // until findRefObjs has run.
            if (pendingColorOpaque != null)
            {
                SetReflectionColor(pendingColorOpaque[0], false);
                pendingColorOpaque = null;
            }
            if (pendingColorGlass != null)
            {
                SetReflectionColor(pendingColorGlass[0], true);
                pendingColorGlass = null;
            }
        }
        if (auto_change)
        {

            // Holder visibility is only touched on a change, so the static list is not walked
            // every frame.
            var changed = showCubemapHolders != prevShowCubemapHolders;
            prevShowCubemapHolders = showCubemapHolders;
            if (changed)
            {
                foreach (var nCH in CHs0)
                {
                    nCH.SetActive(showCubemapHolders);
                }
            }


            searchCubemapHolders();

            if (isMaster && cubemapMaker)
            {
                CubemapSaveProc();
            }
        }
        if (SkyMovable || GndMovable)
        {
            var rawPosi = transform.position;
            if (DebugMove)
            {
                rawPosi.z += DebugMoveZ;
                DebugMoveZ += 0.1f;
            }
            // Height is dropped, so vertical motion such as jumping never rolls the cubemaps.
            rawPosi.y = 0;
            mov = rawPosi - prevPosi;
            prevPosi = rawPosi;
            // prevPosi is already updated, so turning Rolling back on gives no jump from the
            // movement made while it was off.
            if (!Rolling) return;
            run = mov.magnitude;
            if (run != 0)
            {
                // The axis is horizontal and perpendicular to the motion; moving one unit along +z
                // gives axis +x, so the ground turns 18 degrees and the sky turns 3 degrees the
                // other way.
                var axis = Vector3.Cross(Vector3.up, mov);
                if (SkyMovable) hemi(ref qs, ms, -axis, SkySpeed, false);
                if (GndMovable) hemi(ref qg, mg, axis, GndSpeed, isMaster);
            }
        }
        sendProperties();

    }

    readonly List<GameObject> refObjs = new List<GameObject>();
    /// <summary>
    /// Keeps each object's shared material so that SetReflectionColorToSharedMaterial can copy
    /// instance colours back into it.
    /// </summary>
    Dictionary<GameObject, Material> refSmats = new Dictionary<GameObject, Material>();
    Dictionary<GameObject, string> refObj2propName = new Dictionary<GameObject, string>();
    private const string OPAQUE_PROPNAME = "_Color";
    private const string GLASS_PROPNAME = "_ReflectColor";
    private const string STAIN_PROPNAME = "_StainColor";
    void findRefObjs() // モデルのMaterialを見る。CubemapRollerに対応する改変処理が加えられているか参照する。
    {
        refObjs.Clear();
        var objs = UtilValsarel.GetFineParts(gameObject, true);
        foreach (GameObject nObj in objs)
        {
            if (nObj == null) continue;
            var nRend = nObj.GetComponent<Renderer>();
            Material nMtrl = null;
            if (nRend != null && (nMtrl = nRend.sharedMaterial) != null)
            {
                var nShdr = nMtrl.shader;
                if (nShdr != null)
                {
                    string nShdrName = nShdr.name;
                    if (nShdrName != null)
                    {
                        // A result greater than zero requires the match to start after the first
                        // character, so a name that begins with either word does not qualify.
                        if (nShdrName.IndexOf("RollingCubemap") > 0 || nShdrName.IndexOf("Reflective") > 0)
                        {
                            if (ReplaceToVer2)
                            {
                                // Outside play mode, or when the name already holds
                                // RollingCubemap2, the shader is left alone; otherwise
                                // "X/RollingCubemap" becomes "X/RollingCubemap2" on a per-renderer
                                // material instance.
                                if (Application.isPlaying && nShdrName.IndexOf("RollingCubemap2") < 0)
                                {
                                    string nShdrNameNew = nShdrName + "2";
                                    if (nShdrName != nShdrNameNew)
                                    {
                                        nRend.material.shader = Shader.Find(nShdrNameNew);
                                    }
                                }
                            }
                            refObjs.Add(nObj); // RollingCubemapシェーダーが適用されてる かつ、初期化させる価値がある
                            refSmats[nObj] = nMtrl;
                            // A colour property is recorded only when there is no stain property
                            // and exactly one of the opaque and glass colours exists.
                            if (!nMtrl.HasProperty(STAIN_PROPNAME))
                            {
                                string chColorID = null;
                                bool o = nMtrl.HasProperty(OPAQUE_PROPNAME), g = nMtrl.HasProperty(GLASS_PROPNAME);
                                if (o && g == false) chColorID = OPAQUE_PROPNAME;
                                if (o == false && g == true) chColorID = GLASS_PROPNAME;

                                if (chColorID != null)
                                {
                                    refObj2propName[nObj] = chColorID;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    void findCubemapHolders() // ステージオブジェクトを初見で全探索して、CubemapHolderを見つけて、CHs0に記録する
    {
        // stageObjs is static, so the hierarchy is walked only by the first instance after Start
        // clears it, and later instances reuse CHs0.
        if (stageObjs == null)
        {
            stageObjs = new List<GameObject>();
            CHs0 = new List<GameObject>();
            var stage = UtilValsarel.FindTopGameObjectWithTag("Stage");
            if (stage != null) stageObjs.Add(stage);
            stage = UtilValsarel.FindTopGameObjectWithTag("Stage_Model");
            // Stage_Model takes precedence, and Garage is used only when it is absent.
            if (stage == null) stage = UtilValsarel.FindTopGameObjectWithTag("Garage");
            if (stage != null) stageObjs.Add(stage);

            if (stageObjs.Count == 0)
            {
                auto_change = false;
                return;
            }

            foreach (GameObject stageObj in stageObjs)
            {
                findCubemapHoldersSub(stageObj.transform, false);
            }


        }
        // With no holders at all, automatic switching is turned off for this instance.
        if (CHs0.Count == 0) auto_change = false;
        else
        {
            foreach (var CH in CHs0)
            {
                CHs.Add(CH);
            }
        }
    }

    void findCubemapHoldersSub(Transform tra, bool inHolder)
    {
        foreach (Transform child in tra)
        {
            var go = child.gameObject;
            if (go == null) continue;
            // inHolder is passed down, so every descendant of an object named CubemapHolder counts
            // as a holder if its material has _Cube.
            var cmh = inHolder || go.name.IndexOf("CubemapHolder") >= 0;
            var rend = go.GetComponent<Renderer>();
            Material mtrl = null;
            if (cmh && rend != null)
            {
                var m = rend.sharedMaterial;
                mtrl = m;
                if (m != null && mtrl.HasProperty("_Cube"))
                {
                    var h = go;
                    h.SetActive(showCubemapHolders);
                    CHs0.Add(h);
                }
            }
            findCubemapHoldersSub(child, cmh);
        }
    }
    void searchCubemapHolders() // Updateでの処理。CubemapHoldersから近い順に一定距離内にあるCubemapHolderを順に検索し、kennaisリストに記録する
    {
        // Keeps last frame's candidate chain so that entries missing from this frame's chain can
        // be found.
        prevKennais.Clear();
        foreach (var nCH in kennais)
        {
            prevKennais.Add(nCH);
        }
        moyori();
        var maeAri = false;
        // moyori removed the holders it chose again, so what is left here dropped out this frame;
        // the last one becomes nowCH with the sentinel distance, and every one leaves CHs for
        // good.
        foreach (var nCH in prevKennais)
        {
            nowDist2 = MAXDIST2;
            nowCH = nCH;
            maeAri = true;
            CHs.Remove(nCH);
        }

        // A prevDist2new of -1 means the tracked holder was out of range this frame, so tracking
        // starts over.
        if (prevDist2new < 0) prevCH = null;

        bool approaching = false;
        if (nowCH != null)
        {
            bool switchWhen = false;
            if (prevCH == null)
            {
                prevCH = nowCH;
                approaching = true;
                if (maeAri) switchWhen = true;
            }
            else
            {
                nowCH = prevCH;
                nowDist2 = prevDist2new;
                // Example: distances to the tracked holder of 50, 30, 20 and then 25 give
                // approaching true, true, false; the 20 to 25 step is when the holder has just
                // been passed.
                approaching = prevDist2 > nowDist2;
                switchWhen = prevApproaching && !approaching;
            }

            if (switchWhen)
            {
                // The cubemap is read from the renderer's material instance, not the shared
                // material.
                Cubemap nowCube = nowCH.GetComponent<Renderer>().material.GetTexture("_Cube") as Cubemap;

                prevCH = null;
                // All closer candidates of this frame leave CHs too, so holders already passed are
                // not picked up again.
                foreach (var nCH in kennais)
                {
                    CHs.Remove(nCH);
                }
                CHs.Remove(nowCH);
                kennais.Remove(nowCH);
                    
                if (nowCube != null)
                {
                    distribute_cubemaps(nowCube);
                }
                if (isMaster && cubemapMaker)
                {
                    shooters.Add(nowCH);
                }
            }
        }
        prevDist2 = nowDist2;
        prevApproaching = approaching;
    }

    /// <summary>
    /// Start value for nowDist2; a holder whose squared distance is 9999 or more can never become
    /// nearest.
    /// </summary>
    const float MAXDIST2 = 9999;
    private float SearchRadius2;
    void moyori() // 毎フレームで呼ばれる。
    {
        kennais.Clear();

        nowCH = null;
        nowDist2 = MAXDIST2;

        prevDist2new = -1;

        var plPos = transform.position;
        // Both the x and z checks reject far holders before y is computed; with SearchRadius 10,
        // dx = 11 gives 121 > 100 and is skipped, and dx = dy = dz = 6 passes both checks but sums
        // to 108 and is skipped.
        foreach (var nCH in CHs)
        {

            var chpos = nCH.transform.position;
            var deltax = plPos.x - chpos.x;
            var deltax2 = deltax * deltax;
            if (deltax2 > SearchRadius2) continue;
            var deltaz = plPos.z - chpos.z;
            var deltaz2 = deltaz * deltaz;
            if (deltaz2 > SearchRadius2) continue;
            var deltay = plPos.y - chpos.y;
            var deltay2 = deltay * deltay;
            var dist2 = deltax2 + deltay2 + deltaz2;
            if (dist2 > SearchRadius2) continue;

            // The tracked holder's distance is recorded even when it is not the nearest, so
            // searchCubemapHolders can follow it.
            if (nCH == prevCH)
            {
                prevDist2new = dist2;
            }

            // A holder is appended each time it beats the best so far, so kennais lists improving
            // candidates in CHs order with the nearest last.
            if (nowDist2 > dist2)
            {
                nowDist2 = dist2;
                nowCH = nCH;
                kennais.Add(nCH);
                prevKennais.Remove(nCH);
            }
        }
    }

    void distribute_cubemaps(Cubemap cm) // refObjsは鏡面反射させたいオブジェクトの抽出をしたもんだから再検索の必要ありませんですことよ
    {
        foreach (var nObj in refObjs)
        {
            nObj.GetComponent<Renderer>().material.SetTexture("_Cube", cm);
        }
    }
    
    /// <summary>
    /// Shared by every instance: only the master rotates them, and every instance sends ms and mg
    /// to its materials.
    /// </summary>
    static Quaternion qs = Quaternion.identity;
    static Quaternion qg = Quaternion.identity;
    static Vector3[] ms = new Vector3[] { Vector3.right, Vector3.up, Vector3.forward };
    static Vector3[] mg = new Vector3[] { Vector3.right, Vector3.up, Vector3.forward };

    /// <summary>
    /// Makes the master the only instance whose movable flags can be true, and resets the shared
    /// rotations to identity.
    /// </summary>
    void initMaster()
    {
        MasterExists = true;
        prevPosi = transform.position;
        prevPosi.y = 0;
        SkyMovable = (SkySpeed != 0);
        GndMovable = (GndSpeed != 0);
        qs = Quaternion.identity;
        qg = Quaternion.identity;
        ms = new Vector3[] { Vector3.right, Vector3.up, Vector3.forward };
        mg = new Vector3[] { Vector3.right, Vector3.up, Vector3.forward };
    }

    void sendProperties()
    {
        foreach (var nObj in refObjs)
        {
            // An exception from one object is dropped so that the loop goes on with the rest.
            try
            {
                var mtrl = nObj.GetComponent<Renderer>().material;
                mtrl.SetFloat("_YBorder", YBorder);
                if (ShaderVer2)
                {
                    mtrl.SetFloat("_SkyScale", SkyScale);
                    mtrl.SetFloat("_GndScale", GndScale);
                }
                mtrl.SetVector("_MS0", ms[0]);
                mtrl.SetVector("_MS1", ms[1]);
                mtrl.SetVector("_MS2", ms[2]);
                mtrl.SetVector("_MG0", mg[0]);
                mtrl.SetVector("_MG1", mg[1]);
                mtrl.SetVector("_MG2", mg[2]);
            }
            catch (Exception)
            {
                
            }
        }

    }
    /// <summary>
    /// Turns q by run*speed degrees about axis, then writes q's rotation matrix into m in place, so
    /// the shared static arrays change.
    /// </summary>
    void hemi(ref Quaternion q, Vector3[] m, Vector3 axis, float speed, bool disp)
    {
        float angle = run * speed;

        Quaternion delta = Quaternion.AngleAxis(angle, axis);

        // Premultiplying applies the new turn in world space after the rotation built up so far.
        q = delta * q;

        float q_xx_x2 = 2 * q.x * q.x;
        float q_yy_x2 = 2 * q.y * q.y;
        float q_zz_x2 = 2 * q.z * q.z;
        float q_xy_x2 = 2 * q.x * q.y;
        float q_xz_x2 = 2 * q.x * q.z;
        float q_yz_x2 = 2 * q.y * q.z;
        float q_wx_x2 = 2 * q.w * q.x;
        float q_wy_x2 = 2 * q.w * q.y;
        float q_wz_x2 = 2 * q.w * q.z;

        // m[i] becomes column i of the matrix, that is, the i-th world axis rotated by q; with q
        // at identity, m stays right, up and forward.
        m[0][0] = 1 - q_yy_x2 - q_zz_x2;
        m[1][1] = 1 - q_xx_x2 - q_zz_x2;
        m[2][2] = 1 - q_xx_x2 - q_yy_x2;

        m[0][1] = q_xy_x2 + q_wz_x2;
        m[0][2] = q_xz_x2 - q_wy_x2;
        m[1][2] = q_yz_x2 + q_wx_x2;
        m[1][0] = q_xy_x2 - q_wz_x2;
        m[2][0] = q_xz_x2 + q_wy_x2;
        m[2][1] = q_yz_x2 - q_wx_x2;

    }

    /// <summary>
    /// Only the master, while this is set, records applied holders in shooters for CubemapSaveProc.
    /// </summary>
    public static bool cubemapMaker = false;
    public static float ShotDistance = 10;
    /// <summary>
    /// The first recorded holder that is at least ShotDistance away is dropped and the static shot
    /// flag is raised, at most once per frame because of the break.
    /// </summary>
    void CubemapSaveProc()
    {
        foreach (var nCH in shooters)
        {
            var dist = Vector3.Distance(transform.position, nCH.transform.position);
            if (dist >= ShotDistance)
            {
                shooters.Remove(nCH);
                CubemapSave.shot = true;
                break;
            }
        }
    }

    /// <summary>
    /// Destroys the per-renderer material instances made through Renderer.material, and ignores
    /// objects whose renderer is gone.
    /// </summary>
    void OnDestroy() {
        ready = false;
        if (Application.isPlaying)
        {
            foreach (var nObj in refObjs)
            {
                try { DestroyImmediate(nObj.GetComponent<Renderer>().material); }
                catch (Exception)
                {

                }

            }
        }
    }
    bool ready = false;

    public bool DebugMove = false;
    float DebugMoveZ = 0;

    List<GameObject> CHs = new List<GameObject>();
    List<GameObject> kennais = new List<GameObject>();
    static List<GameObject> stageObjs;
    static List<GameObject> CHs0; // 全部のCubemapHolderたちを初見で全探索したときの記録
    List<GameObject> prevKennais = new List<GameObject>();

    private bool auto_change = false;
    public bool ShaderVer2 = false;
    public bool ReplaceToVer2 = false;
    public float YBorder = 0;

    private bool isMaster = false;
    private static bool MasterExists = false;
    private Vector3 mov;
    private float run;
    private GameObject prevCH;
    private GameObject nowCH;
    private float prevDist2;
    private float nowDist2;
    private float prevDist2new;
    private bool prevApproaching;
    /// <summary>
    /// Single-element arrays hold a queued colour; null means none is queued.
    /// </summary>
    private Color[] pendingColorOpaque;
    private Color[] pendingColorGlass;
    private MaterialPropertyBlock mpb;
    private bool SkyMovable;
    private bool GndMovable;
    private List<GameObject> shooters = new List<GameObject>();
    private Vector3 prevPosi;

    /// <summary>反射の光沢のRGBA値を設定する。初期化前なら初期化時に反映する</summary>
    /// <param name="refColor">光沢の色</param>
    /// <param name="isGlass">半透明窓用シェーダの材質(_ReflectColorに反映)に対するものならTrue、非透明の普通の材質(_Colorに反映)に対するものならFalse</param>
    public void SetReflectionColor(Color refColor, bool isGlass)
    {
        if (!ready)
        {
            // Only the latest colour of each kind is kept until setup.
            if (isGlass) pendingColorGlass = new Color[] { refColor };
            else pendingColorOpaque = new Color[] { refColor };
            return;
        }
        foreach (var nObj in refObjs)
        {
            string pn = isGlass ? GLASS_PROPNAME : OPAQUE_PROPNAME;

            // Only objects recorded by findRefObjs with this exact property are changed.
            if (refObj2propName.ContainsKey(nObj) && refObj2propName[nObj] == pn)
            {
                nObj.GetComponent<Renderer>().material.SetColor(pn, refColor);
            }
        }
    }

    /// <summary>
    /// Returns false before setup, and true if at least one colour was copied to a shared material.
    /// </summary>
    public bool SetReflectionColorToSharedMaterial()
    {
        if (!ready)
        {
            return false;
        }
        bool created = false;

        foreach (var nObj in refObjs)
        {
            if (refObj2propName.ContainsKey(nObj))
            {
                string pn = refObj2propName[nObj];
                if (pn != null)
                {
                    var mc = nObj.GetComponent<Renderer>().material;
                    var mh = refSmats[nObj];
                    // The colour is read from the instance and written to the shared material kept
                    // in refSmats, which affects every renderer that uses that material.
                    var color = mc.GetColor(pn);
                    mh.SetColor(pn, color);
                    created = true;
                }
            }
        }
        return created;
    }

}
