/*
 * Phases of a stage; ArcadeHUD hides itself while stage is Finished.
 */
namespace ZombieFootball.Logic
{
	public enum StageState
	{
		Created,
		Playing,
		Finished,
		Paused,
		WaveEnded,
		WaveStarting
	}
}
