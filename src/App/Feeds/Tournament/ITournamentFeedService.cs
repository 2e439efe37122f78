/*
 * Marks the tournament feed as a component; it adds no members to IComponent.
 */
using Components;

namespace App.Feeds.Tournament
{
    internal interface ITournamentFeedService : IComponent
    {
    }
}
