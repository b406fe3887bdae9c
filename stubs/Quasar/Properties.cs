// Stand-in for the Quasar engine: lets the tests use the internal hooks of the stand-in.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ZombieFootball.Tests")]
