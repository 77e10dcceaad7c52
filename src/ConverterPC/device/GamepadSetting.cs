namespace ConverterPC.device
{
    public enum GamepadSetting
    {
        Turbo,
        Remap
    }

    /// <summary>
    /// Index into each key's image pair
    /// </summary>
    public enum ImageIdx
    {
        normal,
        selected
    }
}
