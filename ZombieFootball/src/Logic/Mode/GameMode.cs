/*
 * Lists game modes; ArcadeSolo, the only member, has value zero.
 */
namespace ZombieFootball.Logic.Mode
{
	enum GameMode
	{
		ArcadeSolo,
	}
}
