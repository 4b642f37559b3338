/*
 * Holds one line of file text with its one-based line number.
 */
using System;

namespace Client.Files
{
  public class FileReadLine
  {
    public int LineNumber { get; set; }
    public string Data { get; set; } = String.Empty;
  }
}
