/*
 * Enumerates enemy AI modes; the trailing Count member equals two.
 */
namespace ZombieFootball.Logic
{
	enum EnemyAIMode
	{
		Grunt,
		Burst,

		Count
	}
}
