/*
 * Groups the three text meshes making one high-score row: position, gamertag, score.
 */
using Quasar.Meshes;
using Quasar.Meshes.Text;

namespace ZombieFootball.Template.Controls
{
	struct ProHighScoreEntry
	{
		public TextMesh pos;
		public TextMesh gamertag;
		public TextMesh score;
	}
}
