/*
 * Which kind of unlock a notification scroll announces; Notifications picks the scroll sprite from
 * it.
 */
namespace NinjaCrash.Game.Components
{
    internal enum NotificationType
    {
        NinjaSkillUnlocked,
        LevelUnlocked,
        CharacterUnlocked
    }
}
