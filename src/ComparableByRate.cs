/*
 * Base for objects ordered by rate. CompareTo returns -1, 0 or 1 from the sign of the rate
 * difference, ranks null below any object, and throws for a different runtime type.
 */
using UnityEngine;
using System;

/// <summary>
/// Rateで比較できるオブジェクトのstub。
/// </summary>
public abstract class ComparableByRate:IComparable{
  public float rate;
  public ComparableByRate(float r){
    rate = r;
  }

  public int CompareTo(object obj){
    if(obj == null){return 1;}
    if(this.GetType() != obj.GetType()){
      throw new ArgumentException("type missmatch","obj");
    }
    var other = (ComparableByRate)obj;
    var wk = this.rate - other.rate;
    if(wk == 0){
      return 0;
    }
    return (int)Mathf.Sign(wk);
  }
}
