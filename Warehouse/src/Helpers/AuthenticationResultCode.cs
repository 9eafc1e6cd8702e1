#nullable enable

namespace Warehouse.Helpers;

/// <summary>
/// Lists the different return codes that can be returned on Login and Registration
/// </summary>
public enum AuthenticationResultCode
{
    /// <summary>
    /// The member names are spelled as declared; renaming breaks references.
    /// </summary>
    Succesfull,
    /// <summary>
    /// Registration was cancelled by the user
    /// </summary>
    Canceled,
    Denied,
    Unknown,
    None
}
