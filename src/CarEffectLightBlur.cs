/*
 * Builds light-blur anchors for a car's head and tail lamps. SetupLightBlur finds the Effects node
 * under the chassis, and EdgeDetection then handles each requested lamp type. It collects lamp
 * meshes by name and runs CarEffectLightBlurEdgeDetection on each. Each mesh that yields outlines
 * gets a CarEffectLightBlurAnchor under Effects, holding the outline edges, the renderer prefab
 * for that type and a facing normal. Every anchor created is also kept in lightBlurAnchors.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CarEffectLightBlur : MonoBehaviour
{
    public const string meshNameLightBlur = "LightBlurMesh";
    public const string meshNameADDita = "ADDita";
    
    //--- [ function ] ------------------------------------------------------------

    public List<GameObject> lightBlurAnchors = new List<GameObject>();
    
    public void SetupLightBlur(
        GameObject carObject,
        bool head_lamp, bool tail_lamp)
    {
        Transform effects_node = null;

        // Inactive objects are searched too. The first transform tagged CarParts_Chassis decides
        // the result, and only its direct child named Effects counts; without that child no
        // anchors are made.
        Transform[] children2 = carObject.GetComponentsInChildren<Transform>(true);
        foreach (Transform child in children2) {
            if (child.gameObject.tag == "CarParts_Chassis") {
                effects_node = child.transform.Find("Effects");
                break;
            }
        }
        if (effects_node == null) {
            return;
        }
        
        // EdgeDetectionSub indexes this prefab list by (int)type.
        var prefabs = CarEffectLightBlurManager.instance
            .objLightBlurRenderer2Prefabs;
        if (head_lamp) {
            EdgeDetection(carObject, effects_node, CarEffectLightBlurManager.Type.HEAD, prefabs);
        }   
        if (tail_lamp) {
            EdgeDetection(carObject, effects_node, CarEffectLightBlurManager.Type.TAIL, prefabs);
        }
    }

    public void EdgeDetection(
        GameObject carObject, Transform effects_node, CarEffectLightBlurManager.Type type,
        List<GameObject> prefabs)
    {
        // LightBlurMesh objects take priority, and ADDita objects are used only when no active
        // object's name contains LightBlurMesh.
        bool result = EdgeDetectionSub(meshNameLightBlur, carObject, effects_node, type, prefabs);
        
        if (!result) {
            EdgeDetectionSub(meshNameADDita, carObject, effects_node, type, prefabs);
        }
    }
    
    private bool EdgeDetectionSub(
        string targetMeshName,
        GameObject carObject,
        Transform effects_node, CarEffectLightBlurManager.Type type,
        List<GameObject> prefabs)
    {
        List<Transform> targetTfs = new List<Transform>();
        // Only active children are matched, and matching is by substring, so any name containing
        // the target qualifies.
        Transform[] childrenTfs = carObject.GetComponentsInChildren<Transform>(false);
        foreach (Transform childTf in childrenTfs) {
            if (childTf.name.Contains(targetMeshName)) {
                targetTfs.Add(childTf);
            }
        }

        // A true result means targets were found, even if none of them produced outlines, and it
        // still blocks the ADDita fallback.
        if (targetTfs.Count == 0) {
            return false;
        }

        CarEffectLightBlurEdgeDetection.Option option = CarEffectLightBlurEdgeDetection.Option.IgnoreCenter;
        Vector3 normal;
        // IgnoreCenter is always set. Head lamps add Head and get the normal (0, 0, 1), and tail
        // lamps add Tail and get (0, 0, -1).
        if (type == CarEffectLightBlurManager.Type.HEAD) {
            option |= CarEffectLightBlurEdgeDetection.Option.Head;
            normal = new Vector3(0f, 0f, 1f);
        } else {
            option |= CarEffectLightBlurEdgeDetection.Option.Tail;
            normal = new Vector3(0f, 0f, -1f);
        }

        foreach (Transform targetTf in targetTfs) {
            CarEffectLightBlurEdgeDetection led = new CarEffectLightBlurEdgeDetection();
            led.exec(targetTf.gameObject, effects_node.transform, option);
            
            // A mesh with no outlines gets no anchor.
            if (led.outlines.Count > 0) {
                GameObject anchorObj = new GameObject();
                anchorObj.transform.SetParent(effects_node, false);
                anchorObj.name = "CarEffectLightBlurAnchor";
                lightBlurAnchors.Add(anchorObj);

                CarEffectLightBlurAnchor anchorScript 
                    = anchorObj.AddComponent<CarEffectLightBlurAnchor>();
                anchorScript.edgeList = new List<LightBlurRenderer2.Edge>();
                if (prefabs != null) {
                    anchorScript.objRendererPrefab = prefabs[(int)type];
                }
                anchorScript.SetNormal(normal);
                anchorScript.targetADDitaObj = targetTf.gameObject;

                // Each outline stores two indices into led.vertices, and each edge copies the
                // vertex values at those indices.
                foreach (CarEffectLightBlurEdgeDetection.Edge outline in led.outlines) {
                    LightBlurRenderer2.Edge new_edge = new LightBlurRenderer2.Edge();
                    new_edge.v0 = led.vertices[outline.i0];
                    new_edge.v1 = led.vertices[outline.i1];
                    anchorScript.edgeList.Add(new_edge);
                }
            }
        }

        return true;
    }

}
