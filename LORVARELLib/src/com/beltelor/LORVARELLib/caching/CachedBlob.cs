using System;
using System.IO;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.caching {
  public interface ICachedBlob {
    /// <summary>Removes the stored data; removing what is not there succeeds.</summary>
    Try<Unit> clear();
  }

  /// <summary>One stored value.</summary>
  public interface ICachedBlob<A> : ICachedBlob {
    /// <summary>None when nothing is stored, else the outcome of reading it.</summary>
    Option<Try<A>> read();
    Try<Unit> store(A data);
  }

  /// <summary>Bytes kept in a file; its folder is made when storing.</summary>
  public class FileCachedBlob : ICachedBlob<byte[]> {
    public readonly string path;

    public FileCachedBlob(string path) { this.path = path; }

    public Option<Try<byte[]>> read() {
      if (!File.Exists(path)) return Option<Try<byte[]>>.None;
      try {
        return new Try<byte[]>(File.ReadAllBytes(path)).some();
      }
      catch (Exception e) {
        return new Try<byte[]>(e).some();
      }
    }

    public Try<Unit> store(byte[] data) => F.doTry(() => {
      Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
      File.WriteAllBytes(path, data);
    });

    public Try<Unit> clear() => F.doTry(() => File.Delete(path));

    public override string ToString() => $"{nameof(FileCachedBlob)}({path})";
  }
}
