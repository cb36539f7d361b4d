namespace CruelMasterMC.Common.CMath
{
    /// <summary>A position with a heading: X, Y, Z and H (W is the same heading under its other name).</summary>
    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float H;

        public Vector4(float x, float y, float z, float h)
        {
            X = x;
            Y = y;
            Z = z;
            H = h;
        }

        public float W
        {
            get => H;
            set => H = value;
        }

        public static Vector4 Zero => new Vector4();
    }
}
