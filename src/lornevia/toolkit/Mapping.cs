namespace lornevia.toolkit
{
  using com.ms.vjsharp.cor;

  /// <summary>
  /// Describes a mapped region of a file.
  /// </summary>
  [JavaInterface]
  public interface Mapping
  {
    /// <summary>
    /// Members that describe a mapped region of a file.
    /// </summary>
    string filename();

    int length();

    int offset();

    long address();

    /// <summary>
    /// Releases the mapping.
    /// </summary>
    void dispose();
  }
}
