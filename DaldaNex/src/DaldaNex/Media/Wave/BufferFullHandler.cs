/*
 * Callback that is handed a filled byte buffer.
 */
namespace DaldaNex.Media.Wave
{
    public delegate void BufferFullHandler(byte[] buffer);
}
