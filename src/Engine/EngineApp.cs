namespace Engine
{
	/// <summary>
	/// The running application; its bridge talks to the web player plug-in.
	/// </summary>
	public class EngineApp
	{
		static EngineApp instance;

		WebPlayerBridgeClass webPlayerBridge;

		public static EngineApp Instance
		{
			get { return instance; }
		}

		public WebPlayerBridgeClass WebPlayerBridge
		{
			get { return webPlayerBridge; }
		}
	}
}
