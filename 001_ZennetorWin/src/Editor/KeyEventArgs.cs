using System;

namespace ZennetorWin.Editor
{
	/// <summary>
	/// The key that was selected or deleted; null when a selection is cleared.
	/// </summary>
	public class KeyEventArgs : EventArgs
	{
		public Key key;

		public KeyEventArgs(Key key)
		{
			this.key = key;
		}
	}
}
