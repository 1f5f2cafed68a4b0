/*
 * Test case with an empty Start and a nested class A of two ints.
 */
using UnityEngine;
using System.ComponentModel;

[System.Serializable]
public class ValvanorPartsLocalTimeCalcTest : ValvanorTestCase{

  public class A{
    [DefaultValue(0)]
    public int _a;
    public int b;
  }

  private void Start() {
  }
}
