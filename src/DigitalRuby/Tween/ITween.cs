namespace DigitalRuby.Tween
{
    /// <summary>
    /// Tween state enum.
    /// </summary>
    public enum TweenState
    {
        /// <summary>
        /// Running.
        /// </summary>
        Running,

        /// <summary>
        /// Paused.
        /// </summary>
        Paused,

        /// <summary>
        /// Stopped.
        /// </summary>
        Stopped
    }

    /// <summary>
    /// How should a tween behave on a stop request.
    /// </summary>
    public enum TweenStopBehavior
    {
        /// <summary>
        /// Do not modify the current value and leave it at it's current state.
        /// </summary>
        DoNotModify,

        /// <summary>
        /// Set the value to the end value, mark as Stopped and fire off the completion callback. updateCallback will not get fired, use completionCallback instead.
        /// </summary>
        Complete
    };

    /// <summary>
    /// Interface for a tween
    /// </summary>
    public interface ITween
    {
        /// <summary>
        /// Key for the tween (may be null)
        /// </summary>
        object Key { get; }

        /// <summary>
        /// State of the tween
        /// </summary>
        TweenState State { get; }

        /// <summary>
        /// Pause the tween.
        /// </summary>
        void Pause();

        /// <summary>
        /// Resume the tween.
        /// </summary>
        void Resume();

        /// <summary>
        /// Stop the tween.
        /// </summary>
        /// <param name="stopBehavior">The operation to perform on stop</param>
        void Stop(TweenStopBehavior stopBehavior);

        /// <summary>
        /// Update the tween.
        /// </summary>
        /// <param name="elapsedTime">Elapsed time</param>
        /// <returns>True if the tween should continue, false o/w</returns>
        bool Update(float elapsedTime);
    }

    /// <summary>
    /// Generic interface for a tween
    /// </summary>
    public interface ITween<T> : ITween where T : struct
    {
        /// <summary>
        /// Current value of the tween
        /// </summary>
        T CurrentValue { get; }

        /// <summary>
        /// Current progress of the tween
        /// </summary>
        float CurrentProgress { get; }

        /// <summary>
        /// Start the tween
        /// </summary>
        /// <param name="start">Starting value</param>
        /// <param name="end">Ending value</param>
        /// <param name="duration">Duration in seconds</param>
        /// <param name="scaleFunc">Function to receieve the progression value (0 to 1) and should return
        ///  another number that tweens the true progression, for example 1.0f - (float)Pow(1.0f - progress, 3.0).
        ///  When the function is done, it must return exactly 1 in order to ensure proper setting of end value.</param>
        /// <param name="progress">Progress callback.</param>
        /// <param name="completion">Callback when progress reaches 1.0. null for none.</param>
        void Start(T start, T end, float duration, System.Func<float, float> scaleFunc, System.Action<ITween<T>> progress,
            System.Action<ITween<T>> completion = null);
    }
}
