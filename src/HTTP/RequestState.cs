/*
 * Defines the three stages of a request: waiting, reading, done.
 */
namespace HTTP
{
    public enum RequestState
    {
        Waiting,
        Reading,
        Done
    }
}
