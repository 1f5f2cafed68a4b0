/*
 * Request and response shapes for the achievement calls; every request is empty, and only
 * Authenticate's response carries a field, its sign-in result.
 */
namespace AchievementService.Protocol
{
	public class Authenticate
	{
		public class Request
		{
		}
		public class Response
		{
			public bool result;	// ログインできたか
		}
	}

	public class SignOut
	{
		public class Request
		{
		}
		public class Response
		{
		}
	}

	public class ReportProgress
	{
		public class Request
		{
		}
		public class Response
		{
		}
	}

	public class ShowAchievementsUI
	{
		public class Request
		{
		}
		public class Response
		{
		}
	}

	public class LoadAchievementDescriptions
	{
		public class Request
		{
		}
		public class Response
		{
		}
	}
}
