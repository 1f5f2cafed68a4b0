/*
 * Subclasses implement requestUserid, which reports the user's id and first name through the
 * callback; Facebook is the only listed type.
 */
using UnityEngine;

// SNS のユーザ情報 (アバター用) を取るサービスの基底
public abstract class SNSAvatarService : MonoBehaviour
{
	public enum SNSType { FACEBOOK }

	public class UserData
	{
		public string id;
		public string firstName;
	}

	public abstract void requestUserid(SNSType snsType, AsyncCallback<UserData> callback);
}
