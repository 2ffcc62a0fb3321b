// Stand-in for UnityEngine.Time: the clock that Engine.Step advances.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale = 1;

		internal static void Advance(float dt)
		{
			frameCount++;
			deltaTime = dt * timeScale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			time = deltaTime = 0;
			timeScale = 1;
		}
	}
}
