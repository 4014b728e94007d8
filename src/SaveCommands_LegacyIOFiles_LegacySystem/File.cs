namespace LegacySystem.IO {
	/// <summary>
	/// A fake class standing in for System.IO.File for easier backwards compatibility.
	/// </summary>
	public class File {
	}
}
