/*
 * Names seven primary power-ups; trailing Count equals seven, their number.
 */
namespace ZombieFootball.Logic
{
	enum PrimaryPowerUpType
	{
		TimeBomb,
		Bomb,
		Turret,
		Molotov,
		Missiles,
		ProximityMine,
		TeslaTurret,

		Count
	}
}
