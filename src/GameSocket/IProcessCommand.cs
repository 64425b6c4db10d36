/*
 * Declares a handler that receives a byte buffer together with an actual size.
 */
namespace GameSocket
{
    public interface IProcessCommand
    {
        void IncomingData(byte[] data, int actualSize);
    }
}
