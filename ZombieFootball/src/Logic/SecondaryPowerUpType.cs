/*
 * Names six secondary power-ups; trailing Count equals six, their number.
 */
namespace ZombieFootball.Logic
{
	enum SecondaryPowerUpType
	{
		FakePlayer,
		FakeBomb,
		Earthquake,
		HealthRegen,
		Shield,
		IceShield,

		Count
	}
}
