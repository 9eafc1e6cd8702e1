#nullable enable

namespace Warehouse;

/// <summary>
/// Selects which set of layouts a screen uses; each member names the layout set it maps to.
/// </summary>
public enum AppLayout
{
    /// <summary>
    /// Uses DefaultLayouts
    /// Use this for normal orientation on Smartphones
    /// </summary>
    Default,
    /// <summary>
    /// Uses SmallLayouts
    /// Use this for landscape orientation on small phones
    /// </summary>
    Small,
    /// <summary>
    /// Uses TabletLayouts
    /// Use this for tablets or landscape mode on phones
    /// </summary>
    Tablet
}
