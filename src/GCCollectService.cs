using UnityEngine;

// GARRIREXRacing が起動するサービスの一つ。呼び出し側が使うメンバーは無い
public class GCCollectService : MonoBehaviour
{
}
