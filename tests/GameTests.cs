using UnityEngine;
using Xunit;

// The engine's state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
	// Starts the game with a seed, then runs each command as play/ does.
	static string Run(int seed, params string[] commands) {
		UnityEngine.Random.InitState(seed);
		Play.Start();
		foreach (string c in commands) Assert.Null(Play.Do(c));
		return Play.Screen();
	}

	[Fact]
	public void IntroClickStartsTheGame() {
		Assert.Equal("Click to start\n", Run(1));
		string screen = Run(1, "click Click to start");
		Assert.Contains("Orc Party | You kick open the door", screen);
		Assert.Contains("Endurance: 15 / 15 | Hand Limit: 0 / 5", screen);
	}
}
