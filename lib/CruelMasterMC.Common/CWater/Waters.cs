using GTA.Native;

namespace CruelMasterMC.Common.CWater
{
    /// <summary>Water: wave height and calming quads.</summary>
    public static class Waters
    {
        public static void SetCalmedWaveHeightScaler(float height) => Function.Call(Hash.SET_CALMED_WAVE_HEIGHT_SCALER, height);

        /// <summary>Calms the water over a rectangle; the quad's id for RemoveExtraCalmingQuad.</summary>
        public static int AddExtraCalmingQuad(float xLow, float yLow, float xHigh, float yHigh, float height)
            => Function.Call<int>(Hash.ADD_EXTRA_CALMING_QUAD, xLow, yLow, xHigh, yHigh, height);

        public static void RemoveExtraCalmingQuad(int quad) => Function.Call(Hash.REMOVE_EXTRA_CALMING_QUAD, quad);
    }
}
