/// <summary>
/// Meets the NetworkDiscovery contract without touching the network: every start or initialise call
/// reports failure.
/// </summary>
public class NullNetworkDiscovery : NetworkDiscovery {
	public NullNetworkDiscovery() {}

	override public void ChangeBroadcastMessage( string hostData ) {}

	override public bool Initialize() { return false; }

	/// <summary>
	/// Incoming broadcasts are discarded, so no host list is ever built.
	/// </summary>
	override public void OnReceivedBroadcast( string fromAddress, string data ) {}

	override public void ResetList() {}

	override public bool StartAsClient() { return false; }

	override public bool StartAsServer( string hostData ) { return false; }

	override public void Stop() {}

	override protected void Update() {}
}
