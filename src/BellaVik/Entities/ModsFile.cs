namespace BellaVik.Entities;

/// <summary>
/// One entry of mods.data: the mod's jar and whether it is enabled.
/// </summary>
public class ModsFile
{
    public string jar { get; set; }

    public bool Enable { get; set; }
}
