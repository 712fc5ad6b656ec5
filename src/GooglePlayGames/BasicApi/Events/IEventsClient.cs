/*
 * Events client contract: fetch all events, or one by ID, from the chosen DataSource, with results
 * delivered to a callback along with a ResponseStatus, and increment an event by an unsigned
 * number of steps.
 */
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Events {
    public interface IEventsClient {
        void FetchAllEvents(DataSource source, System.Action<ResponseStatus, List<IEvent>> callback);
        void FetchEvent(DataSource source, string eventId, System.Action<ResponseStatus, IEvent> callback);
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
