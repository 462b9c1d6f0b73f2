// Part of the phone stand-in: data kept in a JSON file, written again on every change (the phone's storage).
using System.Text.Json;

namespace Stubs.Device;

sealed class JsonFile<T> where T : new()
{
    readonly string path;
    readonly T data;
    bool closed;

    public JsonFile(string path)
    {
        this.path = path;
        data = File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path))! : new T();
    }

    public TResult Read<TResult>(Func<T, TResult> read)
    {
        lock (this)
            return read(data);
    }

    public void Change(Action<T> change)
    {
        lock (this)
        {
            if (closed)
                return;
            change(data);
            // Written aside and moved into place, so a phone starting meanwhile never reads half a file.
            string written = path + "." + Guid.NewGuid().ToString("N");
            File.WriteAllText(written, JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(written, path, true);
        }
    }

    /// <summary>Later changes go nowhere.</summary>
    public void Close()
    {
        lock (this)
            closed = true;
    }
}
