/// <summary>
/// Event message carrying the AwardProgress given to its constructor.
/// </summary>
public class MichelinStarAwardEvent
{
	public AwardProgress Progress;
	
	public MichelinStarAwardEvent(AwardProgress progress)
	{
		this.Progress = progress;
	}
}
