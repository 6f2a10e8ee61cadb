namespace InControl
{
    /// <summary>
    /// Native input settings: ushort update rate plus XInput and sleep flags.
    /// </summary>
    public struct NativeInputOptions
    {
        public ushort updateRate;
        public bool enableXInput;
        public bool preventSleep;
    }
}
