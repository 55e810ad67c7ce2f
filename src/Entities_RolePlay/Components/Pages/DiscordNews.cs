/*
 * News item shape: author, description and publish time, all required at initialization.
 */
namespace Entities_RolePlay.Components.Pages;

public class DiscordNews
{
    public required string author { get; set; }

    public required string description { get; set; }

    public required DateTime published { get; set; }
}
