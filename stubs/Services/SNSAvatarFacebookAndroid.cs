// Stand-in for the Facebook profile service SNSAvatarFacebookAndroid (Prime31; not the real SDK): nobody is signed in, so
// asking for the user reports SNSAvatarLoginFailed.
public class SNSAvatarFacebookAndroid : SNSAvatarService
{
	public override void requestUserid(SNSType snsType, AsyncCallback<UserData> callback)
	{
		callback(null, AsyncRequestError.SNSAvatarLoginFailed);
	}
}
