// Stand-in for UnityEngine.Time: the clock that Engine.Step advances.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get { return time; } }
		public static int frameCount { get; private set; }
		public static float timeScale = 1;
		public static float fixedDeltaTime = 0.02f;
		public static float smoothDeltaTime { get { return deltaTime; } }

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			realtimeSinceStartup += dt;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0;
			timeScale = 1;
		}
	}
}
