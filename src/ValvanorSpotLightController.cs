/*
 * Each frame copies the positions and forward directions of two spot objects, plus power, into
 * every CarSpot-shader material that was on a MeshRenderer at Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class ValvanorSpotLightController:MonoBehaviour{
  public GameObject spotObject;
  public GameObject spotObject2;
  private List<Material> spotMaterials = new List<Material>();
  public float power = 1.0f;

  private void Start() {
    // Materials are collected once. A material shared by several renderers is added once per
    // renderer, and changing it affects every renderer that uses it.
    MeshRenderer[] MRs = Object.FindObjectsOfType<MeshRenderer>();
    foreach (var MR in MRs) {
      if (MR.sharedMaterial != null && MR.sharedMaterial.shader.name == "GARRIREXRacing/CarSpot") {
        spotMaterials.Add(MR.sharedMaterial);
      }
    }
  }

  private void Update() {
    if(spotObject != null){
      Vector3 fromPosition = spotObject.transform.position;
      Vector3 direction = new Vector3(0,0,1);
      direction = spotObject.transform.rotation * direction;

      // spotObject2 must be set whenever spotObject is.
      Vector3 fromPosition2 = spotObject2.transform.position;
      Vector3 direction2 = new Vector3(0,0,1);
      direction2 = spotObject2.transform.rotation * direction2;

      foreach(var material in spotMaterials){
        material.SetVector("_LightPosition1", fromPosition);
        material.SetVector("_LightDirection1", direction);
        material.SetVector("_LightPosition2", fromPosition2);
        material.SetVector("_LightDirection2", direction2);
        material.SetFloat("_Power", this.power);
      }
    }
  }
}
