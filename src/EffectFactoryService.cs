/*
 * Fulfils effect requests synchronously, making one empty GameObject per requested name in the
 * same order. The callback then fires at once with Success.
 */
using UnityEngine;

// 車に付けるエフェクトのプレハブを名前で生成する。エフェクトの絵は無いので、名前だけの空のオブジェクトを作る
public class EffectFactoryService : MonoBehaviour, IAsyncRequest<EffectFactoryService.RequestContext, EffectFactoryService.ResultContext>
{
	public class RequestContext
	{
		public string[] instanceEffectNames;
	}

	public class ResultContext
	{
		public GameObject[] effectObjects;
	}

	public void Request(RequestContext req, AsyncCallback<ResultContext> callback)
	{
		var	rv	= new ResultContext();
		// An empty name list yields an empty array and still calls back.
		rv.effectObjects	= new GameObject[req.instanceEffectNames.Length];
		for (int i = 0; i < rv.effectObjects.Length; i++)
			rv.effectObjects[i]	= new GameObject(req.instanceEffectNames[i]);

		if (callback != null) callback(rv, AsyncRequestError.Success);
	}

	// その場で生成するので、取り消すものは無い
	public bool Cancel(RequestContext req)
	{
		return true;
	}
}
