namespace CruelMasterMC.Common.CMath
{
    /// <summary>
    /// A countdown in ms that runs at a variable rate: Start sets it to its full length, each Update takes off one
    /// frame's time (GET_FRAME_TIME) times the rate, and Counter stops at 0.
    /// </summary>
    public class VariableTimer
    {
        private readonly int length;
        private bool running;

        /// <summary>Time left in ms.</summary>
        public double Counter { get; private set; }

        public VariableTimer(int ms)
        {
            length = ms;
            Counter = ms;
        }

        public void Start()
        {
            Counter = length;
            running = true;
        }

        /// <summary>Counts down by this frame's time times <paramref name="rate"/> (1 = real speed).</summary>
        public void Update(float rate)
        {
            if (!running)
                return;
            Counter -= Maths.Timestep() * 1000.0 * rate;
            if (Counter <= 0)
            {
                Counter = 0;
                running = false;
            }
        }
    }
}
