/*
 * Marks the cash feed as a component; it adds no members to IComponent.
 */
using Components;

namespace App.Feeds.Cash
{
    internal interface ICashFeedService : IComponent
    {
    }
}
