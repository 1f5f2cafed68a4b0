/*
 * Request and response shapes for the cloud backup calls declared by ICloudBackupService. Most
 * classes are empty and mark the operation only by their type; Upload carries an override flag and
 * Download returns a name, player id and transfer id.
 */
namespace CloudBackupService.Protocol
{
	public class Authenticate
	{
		public class Request
		{
		}
		public class Response
		{
		}
	}

	public class Upload
	{
		public class Request
		{
			public bool isOverride;
		}
		public class Response
		{
		}
	}

	public class Download
	{
		public class Request
		{
		}
		public class Response
		{
			public string name;
			public string playerId;
			public string transferId;
		}
	}

	public class CheckUploaded
	{
		public class Request
		{
		}
		public class Response
		{
		}
	}

	public class Delete
	{
		public class Request
		{
		}
		public class Response
		{
		}
	}
}
