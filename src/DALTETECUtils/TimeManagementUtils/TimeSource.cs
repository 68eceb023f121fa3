namespace DALTETECUtils.TimeManagementUtils
{
	/// <summary>
	/// A clock that its owner advances once a frame. DeltaTime is the frame's time scaled by
	/// TimeMultiplier, and 0 while paused; TotalTime adds up those deltas, so it stands still while
	/// paused.
	/// </summary>
	public class TimeSource
	{
		public float TimeMultiplier = 1.0f;

		protected float deltaTime;
		protected float totalTime;
		protected bool isPaused;

		public float DeltaTime
		{
			get { return isPaused ? 0.0f : deltaTime; }
		}

		public float TotalTime
		{
			get { return totalTime; }
		}

		public bool IsPaused
		{
			get { return isPaused; }
		}

		public void Pause()
		{
			isPaused = true;
		}

		public void Resume()
		{
			isPaused = false;
		}

		// Called once a frame with the engine's frame time.
		public void Update(float frameDeltaTime)
		{
			deltaTime = isPaused ? 0.0f : frameDeltaTime * TimeMultiplier;
			totalTime += deltaTime;
		}
	}
}
