/*
 * Stores rows of a key and two values. Get interpolates both values linearly between the two rows
 * that bracket a key, and also returns those rows' indices.
 */
using UnityEngine;
using System.Collections.Generic;

public class LinearTable
{
  //backing store
  private List<float[]> tbl;//float[2] { key, value }

  public LinearTable(int capacity = -1)
  {
    if (capacity < 0) {
      this.tbl = new List<float[]>();
    } else {
      this.tbl = new List<float[]>(capacity);
    }
  }

  public void Add(float key, float v1, float v2)
  {
    tbl.Add(new float[]{ key, v1, v2 });
  }

  public float[] Get(float key)
  {
    var count = tbl.Count;
    // An empty table gives three zeros, not the usual four-element result.
    if (count <= 0) {
      return new float[3];
    }
    // 2分探索的に
    int fl = 0;
    int fr = count - 1;
    // The binary search needs rows added in ascending key order. E.g. keys 0,10,20 and key 15:
    // fc=1, 10<15 so fl=1, and the loop ends with fl=1, fr=2.
    while (fr - fl > 1) {
      var fc = (fl + fr) / 2;
      var _t = tbl[fc][0];
      if (_t < key) {
        fl = fc;
      } else {
        fr = fc;
      }
    }

    var fromArr = tbl[fl];
    float from = fromArr[0];
    float fromV1 = fromArr[1];
    float fromV2 = fromArr[2];

    var toArr = tbl[fr];
    float to = toArr[0];
    float toV1 = toArr[1];
    float toV2 = toArr[2];

    float v1 = fromV1;
    float v2 = fromV2;

    float delta = to - from;
    if (delta != 0) {
      // For 15 between 10 and 20, rate is 0.5. Clamp01 makes keys before the first or after the
      // last row return that end row's values.
      float rate = Mathf.Clamp01((key - from) / (to - from));
      v1 = fromV1 + (toV1 - fromV1) * rate;
      v2 = fromV2 + (toV2 - fromV2) * rate;
    }
    return new float[]{ v1, v2, fl, fr };
  }

  public int Count
  {
    get { return tbl.Count; } 
  }

}
