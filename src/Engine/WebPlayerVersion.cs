namespace Engine
{
	/// <summary>
	/// Version of the web player plug-in <b>Engine.WebPlayer.dll</b>, in four numbers.
	/// </summary>
	public class WebPlayerVersion
	{
		int major;
		int minor;
		int build;
		int revision;

		public WebPlayerVersion( int major, int minor, int build, int revision )
		{
			this.major = major;
			this.minor = minor;
			this.build = build;
			this.revision = revision;
		}

		public int Major
		{
			get { return major; }
		}

		public int Minor
		{
			get { return minor; }
		}

		public int Build
		{
			get { return build; }
		}

		public int Revision
		{
			get { return revision; }
		}
	}
}
