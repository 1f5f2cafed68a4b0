/*
 * Declares a MonoBehaviour class with no fields or methods.
 */
using UnityEngine;

public class nada_TapjoyTest : MonoBehaviour 
{
}
