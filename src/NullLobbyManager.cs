/// <summary>
/// Meets the LobbyManager contract while doing nothing: both state flags read false, every request
/// is dropped and every lookup comes back empty.
/// </summary>
public class NullLobbyManager : LobbyManager {
	public NullLobbyManager() {}

	override public bool Connected {
		get { return false; }
	}

	override public bool Initiated {
		get { return false; }
		protected set {}
	}

	override public void CreateLobby( HostData hostData ) {}

	/// <summary>
	/// The callback is never invoked, so callers get no list, not even an empty one.
	/// </summary>
	override public void FetchLobbies( System.Action<System.Collections.Generic.List<HostData>> hosts ) {}

	/// <summary>
	/// Always fails, leaving an empty ip, port -1 and a null endpoint.
	/// </summary>
	public override bool GetGameServer( out string ip, out int port, out object endPoint ) {
		ip = string.Empty;
		port = -1;
		endPoint = null;
		return false;
	}

	public override string GetValue( string key ) { return string.Empty; }

	override public void JoinLobby( HostData host ) {}

	override public void SetGameServer( string ip, int port, object endPoint ) {}

	public override void SetValue( string key, string val ) {}

	override public void ShutDown() {}

}
