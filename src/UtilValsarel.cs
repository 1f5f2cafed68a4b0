/*
 * Holds static helpers for Unity scenes. Most of the helpers search the transform hierarchy by
 * name, tag or regex, and the depth-ordered list from GetTransformsInChildren feeds the name
 * searches. Others copy or set material properties only when the material has that property,
 * evaluate Bezier curves, and build a quad mesh whose material comes from shaderStr. The rest
 * build paths and strings and map random values to integers.
 */
using UnityEngine;

using System;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization; // for XmlSerializer
using System.Text.RegularExpressions;
using System.Collections.Generic;


public sealed class UtilValsarel  {
	/// <summary>
	/// The private constructor stops instances from being made, so members are reached only through
	/// the class.
	/// </summary>
	private UtilValsarel() {
	}

	/// <summary>
	/// InstantiatePlane passes this shader source to the Material constructor.
	/// </summary>
	public const string shaderStr = "Shader \"Custom/ShaderStr\" {Properties {_Color (\"Main Color\", Color) = (1,1,1,0.5)_MainTex (\"Base (RGB)\", 2D) = \"white\" { }}SubShader {Pass {Material {Diffuse [_Color]Ambient [_Color]}Lighting On SetTexture [_MainTex] {constantColor [_Color]Combine texture * primary DOUBLE, texture * constant}}}}";

	
	// MPRINT...
	[ Conditional("DEBUG") ]
	public static void MPRINT(object obj, string msg, string option = null) {
		// Because of the Conditional attribute, calls to these three methods and their argument
		// expressions are compiled only when DEBUG is defined.
		string optionStr = (option == null) ? string.Empty : "<"+option+">";
	}
	[ Conditional("DEBUG") ]
	public static void MWARN(object obj, string msg, string option = null) {
		string optionStr = (option == null) ? string.Empty : "<"+option+">";
	}
	[ Conditional("DEBUG") ]
	public static void MERROR(object obj, string msg, string option = null) {
		string optionStr = (option == null) ? string.Empty : "<"+option+">";
	}
	/// <summary>
	/// Returns empty for null, the string itself for a string, and otherwise the full type name.
	/// </summary>
	public static string obj2string(object obj) {
		string s = string.Empty;
		if (obj != null) {
			if (obj.GetType() == typeof(string)) {
				s = (string)obj;
			} else {
				s = obj.GetType().FullName;
			}
		}
		return s;
	}
	
	/// <summary>
	/// Computes 1-(1-a)^2, which rises quickly and then flattens; 0 maps to 0, 0.5 to 0.75 and 1 to
	/// 1.
	/// </summary>
	public static float gyaku2ji(float a) {
		float b = 1f-a;
		float c = 1f-b*b;
		return c;
	}

	/// <summary>
	/// Keeps only the objects without a parent, out of those that FindObjectsOfType returns.
	/// </summary>
	public static GameObject[] FindTopGameObjects() {
		List<GameObject> gameObjectList = new List<GameObject>();
		GameObject[] objects = UnityEngine.Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
		foreach(GameObject obj in objects) {
			if (obj != null && obj.transform.parent == null) {
				gameObjectList.Add(obj);
			}
		}
		return gameObjectList.ToArray();
	}
	public static GameObject FindTopGameObjectWithName(string name, bool useRegex = false) {
		GameObject result = null;
		GameObject[] gameObjects = FindTopGameObjects();
		// Without useRegex the name is escaped and anchored, so it must match the whole name
		// exactly; a null name becomes empty and then matches only an empty name.
		string pat = useRegex ? name : "^"+Regex.Escape(name ?? string.Empty)+"$";
		Regex regex = new Regex(pat);
		foreach(var obj in gameObjects) {
			// The first root in the returned order wins, and later matches are ignored.
			if (regex.IsMatch(obj.name)) {
				result = obj;
				break;
			}
		}
		return result;
	}
	public static GameObject FindTopGameObjectWithTag(string tag) {
		GameObject result = null;
		// FindGameObjectsWithTag returns tagged objects at any depth, so the loop picks the first
		// one that has no parent.
		GameObject[] gameObjects = GameObject.FindGameObjectsWithTag(tag);
		foreach(GameObject obj in gameObjects) {
			if (obj != null && obj.transform.parent == null) {
				result = obj;
				break;
			}
		}
		return result;
	}
	public static Transform FindPartTransformByName(GameObject obj, string pat, bool includeInactive=false, bool useRegex = false, bool IgnoreCase = false) {
		// Returns the first match in breadth-per-level order, which is obj itself if its own name
		// matches.
		Transform[] matches = FindPartsTransformByName_(obj, pat, null, includeInactive, useRegex, IgnoreCase);
		if (matches.Length == 0) {
			return null;
		}
		return matches[0];
	}
	public static Transform[] FindPartsTransformByName(GameObject obj, string pat, bool includeInactive=false, bool useRegex = false, bool IgnoreCase = false) {
		return FindPartsTransformByName_(obj, pat, null, includeInactive, useRegex, IgnoreCase);
	}
	private static Transform[] FindPartsTransformByName_(GameObject obj, string pat, Regex regex, bool includeInactive, bool useRegex = false, bool IgnoreCase = false) {
		List<Transform> matches = new List<Transform>();
		if (obj == null) { return matches.ToArray(); }
		// The list starts with obj itself, so the search covers obj as well as its descendants.
		Transform[] tras = GetTransformsInChildren(obj.transform, includeInactive);
		foreach(Transform tra in tras) {
			// A passed regex always wins; otherwise one is built from pat on the first transform
			// and reused for the rest, and IgnoreCase only affects this built regex.
			if (useRegex || regex != null) {
				if (regex == null) {
					if (IgnoreCase) {
						regex = new Regex(pat, RegexOptions.IgnoreCase);
					} else {
						regex = new Regex(pat);
					}
				}
				if (regex.IsMatch(tra.name)) {
					matches.Add(tra);
				}
			} else if (tra.name == pat) {
				matches.Add(tra);
			}
		}
		return matches.ToArray();
	}
	public static GameObject FindPartByName(GameObject obj, string name, bool includeInactive=false, bool useRegex = false, bool IgnoreCase = false) {
		GameObject[] matches = FindPartsByName(obj, name, includeInactive, useRegex, IgnoreCase);
		if (matches.Length == 0) {
			return null;
		}
		return matches[0];
	}
	public static GameObject[] FindPartsByName(GameObject obj, string name, bool includeInactive=false, bool useRegex = false, bool IgnoreCase = false) {
		Transform[] tras = FindPartsTransformByName_(obj, name, null, includeInactive, useRegex, IgnoreCase);
		// The result array keeps the same length and order as the transforms found.
		GameObject[] matches = new GameObject[tras.Length];
		for(int i=0; i<tras.Length; i++) {
			if (tras[i] != null) {
				matches[i] = tras[i].gameObject;
			}
		}
		return matches;
	}
	public static GameObject FindPartByName(GameObject obj, Regex regex, bool includeInactive=false) {
		GameObject[] matches = FindPartsByName(obj, regex, includeInactive);
		if (matches.Length == 0) {
			return null;
		}
		return matches[0];
	}
	public static GameObject[] FindPartsByName(GameObject obj, Regex regex, bool includeInactive=false) {
		// pat is null here, so only the supplied regex is used for matching.
		Transform[] tras = FindPartsTransformByName_(obj, null, regex, includeInactive);
		GameObject[] matches = new GameObject[tras.Length];
		for(int i=0; i<tras.Length; i++) {
			if (tras[i] != null) {
				matches[i] = tras[i].gameObject;
			}
		}
		return matches;
	}
	// names = { "Root", "root_j", "j_b" }
	public static GameObject FindPartByNameChain(GameObject obj, string[] names, bool includeInactive=false) {
		if (obj == null) { return null; }
		GameObject result = obj;
		foreach(var name in names) {
			GameObject top = result;
			result = FindPartByName(top, name, includeInactive);
			if (result == null) {
				string hier = string.Empty;
				// Builds the path of the step that failed, from root to top, ending with a slash.
				for(Transform tra = top.transform; tra != null; tra = tra.parent) {
					hier = tra.name+"/"+hier;
				}
				return null;
			}
		}
		return result;
	}
	
	public static Transform[] GetTransformsInChildren(Transform tra, bool includeInactive=false) {
		List<Transform> tras = new List<Transform>();
		// If the root is inactive and includeInactive is false, the result is empty and its
		// children are not visited.
		if (includeInactive || tra.gameObject.activeSelf) {
			tras.Add(tra);
			transform_in_children(tras, tra, includeInactive);
		}
		return tras.ToArray();
	}
	/// <summary>
	/// Each level's eligible children are added before any of their descendants; e.g. A with
	/// children B and C, where B has child D, yields A, B, C, D. An inactive child's whole subtree
	/// is skipped.
	/// </summary>
	static private void transform_in_children(List<Transform> tras, Transform tra, bool includeInactive) {
		foreach(Transform t in tra) {
			if (includeInactive || t.gameObject.activeSelf) {
				tras.Add(t);
			}
		}
		foreach(Transform t in tra) {
			if (includeInactive || t.gameObject.activeSelf) {
				transform_in_children(tras, t, includeInactive);
			}
		}
	}
	public static string QuaternionDetail(Quaternion q) {
		// Prints the raw x, y, z with w after a colon, not Euler angles.
		return "("+q.x+", "+q.y+", "+q.z+": "+q.w+")";
	}
	

	public static GameObject[] GetFineParts(GameObject topobj, bool includeInactive) {
		List<GameObject> ary = new List<GameObject>();
		// GetComponentsInChildren includes topobj itself, so topobj is kept too if it qualifies.
		Transform[] tras = topobj.GetComponentsInChildren<Transform>(includeInactive);
		foreach(Transform t in tras) {
			GameObject obj = t.gameObject;
			if (obj == null) {
				continue;
			}
			Renderer ren = obj.GetComponent<Renderer>();
			if (ren == null) {
				continue;
			}
			Material mat = ren.sharedMaterial;
			if (mat == null) {
				continue;
			}
			// An object is kept only if it has a renderer, a shared material and a shader.
			Shader sha = mat.shader;
			if (sha == null) {
				continue;
			}
			ary.Add(obj);
		}
		return ary.ToArray();
	}

	/// <summary>
	/// Keeps each string that contains name as a substring; a null array or name returns an empty
	/// array.
	/// </summary>
	public static string[] findStrings(string[] strs, string name) {
		List<string> sta = new List<string>();
		if (strs != null && name != null) {
			foreach(string s in strs) {
				if (s.IndexOf(name) >= 0) {
					sta.Add(s);
				}
			}
		}
		return sta.ToArray();
	}

	// 3次ベジェ
	public static Vector3 CubicBezier3(Vector3[] posis, float weight) {
		Vector3 r1 = Vector3.Lerp(posis[0], posis[1], weight);
		Vector3 r2 = Vector3.Lerp(posis[1], posis[2], weight);
		Vector3 r3 = Vector3.Lerp(posis[2], posis[3], weight);
		
		Vector3 s1 = Vector3.Lerp(r1, r2, weight);
		Vector3 s2 = Vector3.Lerp(r2, r3, weight);
		
		Vector3 t = Vector3.Lerp(s1, s2, weight);
		
		return t;
	}
	// 3次ベジェ2
	public static Vector2 CubicBezier2(Vector2[] posis, float weight) {
		Vector2 r1 = Vector2.Lerp(posis[0], posis[1], weight);
		Vector2 r2 = Vector2.Lerp(posis[1], posis[2], weight);
		Vector2 r3 = Vector2.Lerp(posis[2], posis[3], weight);
		
		Vector2 s1 = Vector2.Lerp(r1, r2, weight);
		Vector2 s2 = Vector2.Lerp(r2, r3, weight);
		
		Vector2 t = Vector2.Lerp(s1, s2, weight);
		
		return t;
	}
	// 3次ベジェ
	public static float CubicBezier2(float[] posis, float weight) {
		float r1 = Mathf.Lerp(posis[0], posis[1], weight);
		float r2 = Mathf.Lerp(posis[1], posis[2], weight);
		float r3 = Mathf.Lerp(posis[2], posis[3], weight);
		
		float s1 = Mathf.Lerp(r1, r2, weight);
		float s2 = Mathf.Lerp(r2, r3, weight);
		
		float t = Mathf.Lerp(s1, s2, weight);
		
		return t;
	}
	
	// 2次ベジェ2
	public static Vector3 QuadraticBezier3(Vector2[] posis, float weight) {
		Vector3 pre = Vector3.Lerp(posis[0], posis[1], weight);
		Vector3 suc = Vector3.Lerp(posis[1], posis[2], weight);
		
		Vector3 proj = Vector3.Lerp(pre, suc, weight);

		return proj;
	}
	public static Vector2 QuadraticBezier2(Vector2[] posis, float weight) {
		Vector2 pre = Vector2.Lerp(posis[0], posis[1], weight);
		Vector2 suc = Vector2.Lerp(posis[1], posis[2], weight);
		
		Vector2 proj = Vector2.Lerp(pre, suc, weight);

		return proj;
	}
	
	// シーンのオブジェクトに対する個人的便利メソッド

	// shortcuts
	public static void resetTransform(GameObject obj) {
		if (obj == null) { return; }
		resetTransform(obj.transform);
	}
	/// <summary>
	/// Sets the local pose to the identity: zero position, no rotation and unit scale.
	/// </summary>
	public static void resetTransform(Transform tra) {
		if (tra == null) { return; }
		tra.localPosition = Vector3.zero;
		tra.localRotation = Quaternion.identity;
		tra.localScale = Vector3.one;
	}
	/// <summary>
	/// Copies only local values, so dst ends up matching src only when both have the same parent
	/// space.
	/// </summary>
	public static void copyTransform(Transform src, Transform dst) {
		dst.localPosition = src.localPosition;
		dst.localRotation = src.localRotation;
		dst.localScale = src.localScale;
	}

	// insert object between childObj and childObj.parent
	// if nameを指定しないならreturnはGameObject.name未指定
	//（nameで指定.. コンフリクトするのでこれももう止め..面倒
	public static GameObject insertObject(GameObject childObj, string name = null) {
		GameObject newObj = new GameObject();
		if (name != null) {
			newObj.name = name;
		}
		Transform newTra = newObj.transform;
		Transform childTra = childObj.transform;
		// The new object takes the child's local position with identity rotation and unit scale,
		// so it sits where the child was.
		newTra.parent = childTra.parent;
		newTra.localPosition = childTra.localPosition;
		newTra.localRotation = Quaternion.identity;
		newTra.localScale = Vector3.one;
		// Setting parent keeps the child's world pose, so the child's local values are recomputed
		// relative to the new object.
		childTra.parent = newTra;
		return newObj;
	}
	
	//
	// 材質色変更がめんどくさいのでメソッドを
	// 	  名前変えるの禁止
	public static bool copyTexture(Material matSrc, Material matDst, string prop) {
		// Returns true whenever both materials have the property, even if nothing changed; the
		// texture is written only when it differs.
		bool bResult = false;
		if (matSrc.HasProperty(prop) && matDst.HasProperty(prop)) {
			Texture tex = matSrc.GetTexture(prop);
			Texture tex2 = matDst.GetTexture(prop);
			if (tex != tex2) {
				matDst.SetTexture(prop, tex);
			}
			bResult = true;
		}
		return bResult;
	}
	/// <summary>
	/// Same rule as copyTexture, applied to colors.
	/// </summary>
	public static bool copyColor(Material matSrc, Material matDst, string prop) {
		bool bResult = false;
		if (matSrc.HasProperty(prop) && matDst.HasProperty(prop)) {
			Color col = matSrc.GetColor(prop);
			Color col2 = matDst.GetColor(prop);
			if (col != col2) {
				matDst.SetColor(prop, col);
			}
			bResult = true;
		}
		return bResult;
	}
	/// <summary>
	/// Same rule as copyTexture, applied to floats compared by exact equality.
	/// </summary>
	public static bool copyFloat(Material matSrc, Material matDst, string prop) {
		bool bResult = false;
		if (matSrc.HasProperty(prop) && matDst.HasProperty(prop)) {
			float f = matSrc.GetFloat(prop);
			float f2 = matDst.GetFloat(prop);
			if (f != f2) {
				matDst.SetFloat(prop, f);
			}
			bResult = true;
		}
		return bResult;
	}
	/// <summary>
	/// These setters write only if the material has the property, and return false without writing
	/// otherwise.
	/// </summary>
	public static bool set_float(Material mat, string pname, float val) {
		if (!mat.HasProperty(pname)) { return false; }
		mat.SetFloat(pname, val);
		return true;
	}
	public static bool set_color(Material mat, string pname, Color col) {
		if (!mat.HasProperty(pname)) { return false; }
		mat.SetColor(pname, col);
		return true;
	}
	public static bool set_vector(Material mat, string pname, Vector4 vec) {
		if (!mat.HasProperty(pname)) { return false; }
		mat.SetVector(pname, vec);
		return true;
	}
	public static bool set_texture(Material mat, string pname, Texture tex) {
		if (!mat.HasProperty(pname)) { return false; }
		mat.SetTexture(pname, tex);
		return true;
	}

	public static int getMin(int[] ns) {
		// An empty array returns int.MaxValue.
		int min = int.MaxValue;
		foreach(var n in ns) {
			if (min > n) { min = n; }
		}
		return min;
	}
	

	// 四角プレーンを作って返します
	public static GameObject InstantiatePlane(string name) {
		GameObject obj = new GameObject(name);
		MeshFilter meshFilter = obj.AddComponent<MeshFilter>();
		Mesh mesh = new Mesh();
		meshFilter.mesh = mesh;
		// A 1x1 quad centred on the origin in the XY plane; the normals face -Z, and the UVs map
		// each corner to the matching texture corner.
		mesh.vertices = new Vector3[] {
			new Vector3(0.5f, 0.5f, 0f),
			new Vector3(0.5f, -0.5f, 0f),
			new Vector3(-0.5f, -0.5f, 0f),
			new Vector3(-0.5f, 0.5f, 0f),
		};
		mesh.normals = new Vector3[] {
			-Vector3.forward,
			-Vector3.forward,
			-Vector3.forward,
			-Vector3.forward
		};
		mesh.uv = new Vector2[] {
			new Vector2(1f, 1f),
			new Vector2(1f, 0f),
			new Vector2(0f, 0f),
			new Vector2(0f, 1f)
		};
		// Two triangles share the 1-3 diagonal to cover the quad.
		mesh.triangles = new int[] {
			0, 1, 3,
			3, 1, 2
		};
		
		MeshRenderer renderer = obj.AddComponent<MeshRenderer>();
		renderer.sharedMaterial = new Material(shaderStr);
		return obj;
	}

	public static Transform[] GetTransformParents(Transform toptra) {
		List<Transform> traList = new List<Transform>();
		Transform tra = toptra;
		// The do-while always includes toptra, and the reverse puts the scene root first and
		// toptra last.
		do {
			traList.Add(tra);
			tra = tra.parent;
		} while (tra != null);
		traList.Reverse();
		return traList.ToArray();
	}
	public static string[] GetTransformPaths(Transform toptra) {
		Transform[] idTra = GetTransformParents(toptra);
		int cnt = idTra.Length;
		string[] strs = new string[cnt];
		for(int i=0; i<cnt; i++) {
			// Trims the names, so any spaces at either end are lost in the path.
			strs[i] = idTra[i].name.Trim();
		}
		return strs;
	}
	public static string GetTransformParentPath(Transform toptra) {
		string[] strs = GetTransformPaths(toptra);
		// Produces a path such as "Root/Child/toptra".
		return string.Join("/", strs);
	}
	public static int RandomInt(int mod) {
		// Random.Range(0,1) 0,1 は使われない..(float)
		return NormInt(UnityEngine.Random.value, mod);
	}
	public static int NormInt(float f, int mod) {
		if (mod <= 0) { return 0; }		// ヤバい
		// Truncates f*mod and wraps it; e.g. f=0.37 and mod=4 gives 1, while f=1 and mod=4 gives
		// 4%4=0.
		int rv = (int)(f * mod) % mod;
		return rv;
	}
	public static string v3str(Vector3 v, string delim = " ") {
		// Each component is printed with four decimals, separated by delim.
		return "("+v.x.ToString("F4")+delim+v.y.ToString("F4")+delim+v.z.ToString("F4")+")";
	}
}

/// <summary>
/// Pairs a position with a rotation in a single object.
/// </summary>
public class Vector3Quaternion {
	public Vector3 v;
	public Quaternion q;
	
	public Vector3Quaternion(Vector3 v_, Quaternion q_) {
		v = v_;
		q = q_;
	}
}
