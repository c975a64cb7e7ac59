namespace GeckoEngine;

/// <summary>
/// Font files embedded in the assembly.
/// </summary>
public static class Fonts
{
    /// <summary>
    /// Wine's free Tahoma (LGPL-2.1+), standing in for Tahoma itself.
    /// </summary>
    public static byte[] Tahoma => Read("Tahoma.ttf");

    private static byte[] Read(string name)
    {
        using Stream stream = typeof(Fonts).Assembly.GetManifestResourceStream(name)!;
        using MemoryStream memory = new();
        stream.CopyTo(memory);
        return memory.ToArray();
    }
}
