/*
 * Reads a stream into a new byte array. The caller keeps ownership of the input stream, which is
 * left open.
 */
namespace DevExpress.Maui.HtmlEditor.Internal {
    public static class StreamHelper {
        public static async Task<byte[]> ConvertStreamToByteArrayAsync(Stream stream, CancellationToken cancellationToken = default) {
            using (var memoryStream = new MemoryStream()) {
                // Copying begins at the stream's current position. Cancelling the token throws
                // OperationCanceledException, and the memory stream is still disposed.
                await stream.CopyToAsync(memoryStream, cancellationToken);
                return memoryStream.ToArray();
            }
        }
    }
}
