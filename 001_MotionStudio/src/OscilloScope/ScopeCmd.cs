namespace MotionStudio.OscilloScope
{
    /// <summary>
    /// Operation codes for IOscilloScopeFunction.SetSampleOperation.
    /// </summary>
    public static class ScopeCmd
    {
        public const ushort Stop = 0;

        public const ushort Sample = 1;

        public const ushort FastRoll = 2;
    }
}
