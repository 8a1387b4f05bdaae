/// <summary>
/// Callback that receives a PlayerFishingLogic.RodState value when invoked.
/// </summary>
public delegate void RodStateEvent(PlayerFishingLogic.RodState rodState);
